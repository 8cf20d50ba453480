/*
 * Lets the user reorder a chosen set of segments by one or two keys and writes the result back as
 * each segment's sort number. The constructor fills both key lists, and the second-key handler
 * turns the second direction options on or off. The OK handler builds a string key pair for each
 * selected segment, negates numeric keys for descending order and sorts with LINQ. It then places
 * the sorted IDs into the slots the selected segments already held in the current order. IsYes
 * tells the caller whether OK was pressed, and SEGM_IDs must be set before OK is clicked.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSpecialSort.xaml
    /// </summary>
    public partial class FrmSpecialSort : Window
    {
        /// <summary>
        /// Stays false unless the OK handler finishes, so a caller reading it after the window
        /// closes can tell OK from Cancel or closing the window.
        /// </summary>
        public bool IsYes = false;

        public FrmSGenPlot frmSGenPLOT;
        /// <summary>
        /// IDs of the segments to reorder; the OK handler filters sGen.Segments by this list, so it
        /// must be assigned before OK is clicked.
        /// </summary>
        public List<int> SEGM_IDs;
        private SGen sGen;

        public FrmSpecialSort(SGen _sgen)
        {
            InitializeComponent();
            sGen = _sgen;

            // The item texts are also the case labels in the OK handler, because with plain string
            // items SelectedValue is the string itself; renaming an item here without changing
            // those labels makes its switch fall to the default case.
            cmbFirstSort.Items.Clear();
            cmbFirstSort.Items.Add("NPS");
            cmbFirstSort.Items.Add("Coordinate-X");
            cmbFirstSort.Items.Add("Coordinate-Z");
            cmbFirstSort.Items.Add("Nozzles (From)");
            cmbFirstSort.Items.Add("Nozzles (To)");
            cmbFirstSort.SelectedIndex = 0;

            // Index 0 stands for no second key, and the selection handler below uses that index to
            // decide whether a second key exists at all.
            cmbSecondSort.Items.Clear();
            cmbSecondSort.Items.Add("N/A");
            cmbSecondSort.Items.Add("Coordinate-X");
            cmbSecondSort.Items.Add("Coordinate-Z");
            cmbSecondSort.Items.Add("Nozzles (From)");
            cmbSecondSort.Items.Add("Nozzles (To)");
            cmbSecondSort.SelectedIndex = 0;
        }

        private void cmbSecondSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The enabled state of the direction options is what the OK handler later checks to
            // decide between a one-key and a two-key sort.
            if (cmbSecondSort.SelectedIndex == 0)
            {
                optSecondSortAsc.IsEnabled = false;
                optSecondSortDesc.IsEnabled = false;
            }
            else
            {
                optSecondSortAsc.IsEnabled = true;
                optSecondSortDesc.IsEnabled = true;
            }
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // Each entry pairs a segment ID with up to two sort keys, all held as strings so
            // numeric and nozzle keys share one type.
            List<SEGM_FOR_SORT> sEGM_FOR_SORTs = new List<SEGM_FOR_SORT>();
            List<int> sortedSEGM_IDs = new List<int>();

            foreach (Segment r in sGen.Segments.Where(r => SEGM_IDs.Contains(r.SEGM_ID)))
            {
                sEGM_FOR_SORTs.Add(new SEGM_FOR_SORT() { SEGM_ID = r.SEGM_ID });
                var currsort = sEGM_FOR_SORTs.Last();
                // Numeric keys are stored as the number's text and parsed back when sorting;
                // nozzle keys stay as text and are ordered as strings.
                switch (cmbFirstSort.SelectedValue)
                {
                    case "NPS":
                        // For NPS the key is the largest outside diameter among the segment's
                        // elements, so a segment holding both a 2.0 and a 4.0 item sorts as 4.0.
                        currsort.SORT1 = sGen.EL_3Ds.Where(el => el.SEGM_ID == r.SEGM_ID)
                                                    .Max(el => el.NPS.OD(default(Unit_Ls)).ToDouble()).ToString();
                        break;
                    case "Coordinate-X":
                        // Uses whichever end of the segment lies further along X, so a segment
                        // from X 100 to X 40 sorts as 100.
                        currsort.SORT1 = Math.Max(r.SEGM_SPT.X, r.SEGM_EPT.X).ToString();
                        break;
                    case "Coordinate-Z":
                        currsort.SORT1 = Math.Max(r.SEGM_SPT.Z, r.SEGM_EPT.Z).ToString();
                        break;
                    case "Nozzles (From)":
                        currsort.SORT1 = r.NOZ_From;
                        break;
                    case "Nozzles (To)":
                        currsort.SORT1 = r.NOZ_To;
                        break;
                    default:
                        break;
                }

                // This checks the combo itself rather than the direction options, so SORT2 is
                // filled whenever the combo is enabled, even if the sort later ignores it.
                if (cmbSecondSort.IsEnabled)
                {
                    switch (cmbSecondSort.SelectedValue)
                    {
                        case "Coordinate-X":
                            currsort.SORT2 = Math.Max(r.SEGM_SPT.X, r.SEGM_EPT.X).ToString();
                            break;
                        case "Coordinate-Z":
                            currsort.SORT2 = Math.Max(r.SEGM_SPT.Z, r.SEGM_EPT.Z).ToString();
                            break;
                        case "Nozzles (From)":
                            currsort.SORT2 = r.NOZ_From;
                            break;
                        case "Nozzles (To)":
                            currsort.SORT2 = r.NOZ_To;
                            break;
                        default:
                            break;
                    }
                }
            }

            //------------
            if (optFirstSortDesc.IsChecked.Value)
            {
                // Descending on a numeric key is done by negating it so the same ascending OrderBy
                // can be used later: keys 2.5 and 1.0 become -2.5 and -1.0, and 2.5 then comes
                // first. Nozzle keys are not negated; their direction is handled with
                // OrderByDescending below.
                foreach (var r in sEGM_FOR_SORTs)
                {
                    switch (cmbFirstSort.SelectedValue)
                    {
                        case "NPS":
                            r.SORT1 = (r.SORT1.ToDouble() * (-1)).ToString();
                            break;
                        case "Coordinate-X":
                            r.SORT1 = (r.SORT1.ToDouble() * (-1)).ToString();
                            break;
                        case "Coordinate-Z":
                            r.SORT1 = (r.SORT1.ToDouble() * (-1)).ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
            // The second key is negated only when its direction options are enabled, which matches
            // the test that picks the two-key sort below.
            if (optSecondSortDesc.IsEnabled && optSecondSortDesc.IsChecked.Value)
            {
                foreach (var r in sEGM_FOR_SORTs)
                {
                    switch (cmbSecondSort.SelectedValue)
                    {
                        case "NPS":
                            r.SORT2 = (r.SORT2.ToDouble() * (-1)).ToString();
                            break;
                        case "Coordinate-X":
                            r.SORT2 = (r.SORT2.ToDouble() * (-1)).ToString();
                            break;
                        case "Coordinate-Z":
                            r.SORT2 = (r.SORT2.ToDouble() * (-1)).ToString();
                            break;
                        default:
                            break;
                    }
                }
            }

            //------------
            int i;
            // With the second direction options disabled only SORT1 is used, and the first
            // direction decides the order for nozzle keys only, since numeric keys were already
            // negated.
            if (!optSecondSortDesc.IsEnabled)
            {
                switch (cmbFirstSort.SelectedValue)
                {
                    case "NPS":
                        // OrderBy is stable, so segments with equal keys keep the order in which
                        // sGen.Segments listed them.
                        sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1.ToDouble()).Select(r => r.SEGM_ID).ToList();
                        break;
                    case "Coordinate-X":
                        sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1.ToDouble()).Select(r => r.SEGM_ID).ToList();
                        break;
                    case "Coordinate-Z":
                        sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1.ToDouble()).Select(r => r.SEGM_ID).ToList();
                        break;
                    case "Nozzles (From)":
                    case "Nozzles (To)":
                        // Nozzle names compare as whole strings with the default comparer, so a
                        // name ending in 10 can come before one ending in 2.
                        if (optFirstSortAsc.IsChecked.Value)
                        {
                            sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1).Select(r => r.SEGM_ID).ToList();
                        }
                        else
                        {
                            sortedSEGM_IDs = sEGM_FOR_SORTs.OrderByDescending(r => r.SORT1).Select(r => r.SEGM_ID).ToList();
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Two-key sort: numeric keys always use ascending OrderBy or ThenBy because
                // negation already encoded descending, while nozzle keys pick ascending or
                // descending from their own option.
                switch (cmbFirstSort.SelectedValue)
                {
                    case "NPS":
                    case "Coordinate-X":
                    case "Coordinate-Z":
                        switch (cmbSecondSort.SelectedValue)
                        {
                            case "Coordinate-X":
                            case "Coordinate-Z":
                                sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1.ToDouble()).ThenBy(r => r.SORT2.ToDouble()).Select(r => r.SEGM_ID).ToList();
                                break;
                            case "Nozzles (From)":
                            case "Nozzles (To)":
                                if (optSecondSortAsc.IsChecked.Value)
                                {
                                    sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1.ToDouble()).ThenBy(r => r.SORT2).Select(r => r.SEGM_ID).ToList();
                                }
                                else
                                {
                                    sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1.ToDouble()).ThenByDescending(r => r.SORT2).Select(r => r.SEGM_ID).ToList();
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    case "Nozzles (From)":
                    case "Nozzles (To)":
                        switch (cmbSecondSort.SelectedValue)
                        {
                            case "Coordinate-X":
                            case "Coordinate-Z":
                                if (optFirstSortAsc.IsChecked.Value)
                                {
                                    sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1).ThenBy(r => r.SORT2.ToDouble()).Select(r => r.SEGM_ID).ToList();
                                }
                                else
                                {
                                    sortedSEGM_IDs = sEGM_FOR_SORTs.OrderByDescending(r => r.SORT1).ThenBy(r => r.SORT2.ToDouble()).Select(r => r.SEGM_ID).ToList();
                                }
                                break;
                            case "Nozzles (From)":
                            case "Nozzles (To)":
                                // With both keys being nozzle strings, each of the four direction
                                // combinations needs its own OrderBy or ThenBy variant.
                                if (optFirstSortAsc.IsChecked.Value && optSecondSortAsc.IsChecked.Value)
                                {
                                    sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1).ThenBy(r => r.SORT2).Select(r => r.SEGM_ID).ToList();
                                }
                                else if (optFirstSortAsc.IsChecked.Value && !optSecondSortAsc.IsChecked.Value)
                                {
                                    sortedSEGM_IDs = sEGM_FOR_SORTs.OrderBy(r => r.SORT1).ThenByDescending(r => r.SORT2).Select(r => r.SEGM_ID).ToList();
                                }
                                else if (!optFirstSortAsc.IsChecked.Value && optSecondSortAsc.IsChecked.Value)
                                {
                                    sortedSEGM_IDs = sEGM_FOR_SORTs.OrderByDescending(r => r.SORT1).ThenBy(r => r.SORT2).Select(r => r.SEGM_ID).ToList();
                                }
                                else
                                {
                                    sortedSEGM_IDs = sEGM_FOR_SORTs.OrderByDescending(r => r.SORT1).ThenByDescending(r => r.SORT2).Select(r => r.SEGM_ID).ToList();
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            // The current order of all valid segments, by their existing SORT value, forms the
            // frame the selected segments are placed back into.
            var fin = sGen.Segments.Where(r => r.IsValid).OrderBy(r => r.SORT).Select(r => r.SEGM_ID).ToList();
            i = -1;
            // Each slot holding a selected ID receives the next sorted ID, so the selected
            // segments swap among their own positions and all others keep theirs: with fin 10, 20,
            // 30, 40, selection 20 and 40 and sorted result 40, 20, fin becomes 10, 40, 30, 20.
            for (int ii = 0; ii < fin.Count; ii++)
            {
                // i counts how many selected slots have been filled so far, starting from -1 so
                // the first match takes sortedSEGM_IDs[0].
                if (sortedSEGM_IDs.Contains(fin[ii]))
                {
                    i++;
                    fin[ii] = sortedSEGM_IDs[i];
                }
            }
            // Renumbers every valid segment from 1 in the new order, not only the selected ones,
            // so the sort numbers stay consecutive.
            for (int ii = 0; ii < fin.Count; ii++)
            {
                sGen.Segments.Where(r => r.SEGM_ID == fin[ii]).First().SEGM_TBL.SEGM_SORT = ii + 1;
            }

            // Set only after the new sort numbers are written, so a caller seeing true can rely on
            // the segments already being renumbered.
            IsYes = true;
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
