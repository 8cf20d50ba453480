/*
 * Shows a WPF dialog where the user picks SPDF items for creating C2 ISOs and, in FrompDMSWebAPP
 * mode, also picks how ISO breaks are made. The caller passes the full list, any preselected IDs
 * and the mode. ContentRendered then preselects an item, sizes the window and sets the break
 * options. The keyword box and the not-C2ISO check box filter what is shown without changing
 * sPDFs. OK copies the chosen FILE_IDs into WsPDFIDs and keeps the break choice in static fields
 * that outlive the window, while Cancel sets WsPDFIDs to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Report
{
    /// <summary>
    /// Lógica de interacción para FrmSelectsPDFs.xaml
    /// </summary>
    public partial class FrmSelectsPDFs : Window
    {
        /// <summary>
        /// The full, unfiltered list; the title counts against it even while a filter shows fewer
        /// items.
        /// </summary>
        private List<SPDF> sPDFs;
        public List<int> WsPDFIDs;
        private OptionsforsPDFSelection optionsforsPDFSelection;
        /// <summary>
        /// Static fields keep their values across dialog instances, so the next dialog starts from
        /// the last confirmed choices.
        /// </summary>
        public static bool IsUserSelectedAutoBreak = false;
        public static bool IsControlledISOBreak = true;
        public static int StartSheetNo = 1;
        private bool isforControlledISOBreak =false;
        public FrmSelectsPDFs(List<SPDF> _sPDFs, List<int> _wsPDFIDs, OptionsforsPDFSelection _optionsforsPDFSelection, bool _isforControlledISOBreak = true)
        {
            InitializeComponent();
            sPDFs = _sPDFs;
            WsPDFIDs = _wsPDFIDs;
            lstsPDFs.ItemsSource = sPDFs;
            this.optionsforsPDFSelection = _optionsforsPDFSelection;
            this.isforControlledISOBreak =_isforControlledISOBreak;
        }

        /// <summary>
        /// An empty selection only shows a warning and keeps the dialog open.
        /// </summary>
        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            if (lstsPDFs.SelectedItems.Count == 0)
            {
                var Text = "Please select sPDF(s) to create C2 ISO(s).";
                System.Windows.MessageBox.Show(Text, "Warning", System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // A new list replaces any preselected IDs, so only the IDs selected now are
                // returned.
                WsPDFIDs = new List<int>();
                foreach (SPDF r in lstsPDFs.SelectedItems)
                {
                    WsPDFIDs.Add(r.FILE_ID);
                }
                // The start sheet is read only in FrompDMSWebAPP mode with auto break checked and
                // numeric text; otherwise StartSheetNo keeps its earlier value.
                if (optionsforsPDFSelection == OptionsforsPDFSelection.FrompDMSWebAPP && optAutoISOBreak.IsChecked.GetValueOrDefault() && txtStartSheetNo.Text.IsNumeric())
                {
                    StartSheetNo = txtStartSheetNo.Text.ToInt32();
                }
                if(optControlledISOBreak.IsChecked.GetValueOrDefault())IsControlledISOBreak = true;
                else IsControlledISOBreak =false;
                Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Null, unlike the fresh list from OK, marks that no selection was confirmed.
            WsPDFIDs = null;
            this.Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Otherwise, some items in the list are to be be pre-selected
            if (WsPDFIDs != null && WsPDFIDs.Count > 0)
            {
                // Only the first passed ID is preselected, and First throws if no item has that
                // FILE_ID.
                lstsPDFs.SelectedItems.Add(sPDFs.Where(r => r.FILE_ID == WsPDFIDs[0]).First());
                var checkCount = lstsPDFs.SelectedItems.Count;
            }
            if (optionsforsPDFSelection == OptionsforsPDFSelection.FrompDMSWebAPP)
            {
                // The taller height makes room for the break option group, which is shown only in
                // this mode.
                this.Height = 590;
                grpISOBreakOption.Visibility = System.Windows.Visibility.Visible;
                if(isforControlledISOBreak)
                {
                    optControlledISOBreak.IsChecked = true;
                    optAutoISOBreak.IsChecked = false;
                }
                if(isforControlledISOBreak)
                {
                    optControlledISOBreak.IsChecked = false;
                    optAutoISOBreak.IsChecked = true;
                }
                txtStartSheetNo.Text = StartSheetNo.ToString();
            }
            else
            {
                this.Height = 500;
                grpISOBreakOption.Visibility = System.Windows.Visibility.Hidden;
            }
            // The break radio buttons are set again here for both modes, so their state comes from
            // isforControlledISOBreak.
            if(isforControlledISOBreak)optControlledISOBreak.IsChecked = true;
                else optAutoISOBreak.IsChecked = true;
            // Called with null arguments just to refresh the title count, which the handler
            // computes without using them.
            lstsPDFs_SelectionChanged(null, null);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void optControlledISOBreak_Click(object sender, RoutedEventArgs e)
        {
            IsUserSelectedAutoBreak = false;
        }

        private void optAutoISOBreak_Click(object sender, RoutedEventArgs e)
        {
            IsUserSelectedAutoBreak = true;
        }

        private void lstsPDFs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Title = "Selected sPDFs";
            // With 2 of 10 items selected, the title reads "Selected sPDFs: (2/10) Selected".
            this.Title += String.Format(": ({0}/{1}) Selected", lstsPDFs.SelectedItems.Count, sPDFs.Count);
        }

        private void txtKeyWord_TextChanged(object sender, TextChangedEventArgs e)
        {
            List<SPDF> result = sPDFs.OrderBy(r => r.Name_PDF2).ToList<SPDF>();
            if (txtKeyWord.Text != "")
            {
                if (txtKeyWord.Text.Contains(","))
                {
                    //Two or more F_IDs
                    var f_IDs = txtKeyWord.Text.Split2(",");
                    // When every piece is numeric, "12,15" keeps FILE_IDs 12 and 15. If any piece
                    // fails the check, the whole text is matched as a substring instead.
                    if (f_IDs.Count() == f_IDs.Where(r => r.IsNumeric()).Count())
                    {
                        result = result.Where(r => f_IDs.Select(x => x.ToInt32()).ToList().Contains(r.FILE_ID)).ToList<SPDF>();
                    }
                    else
                    {
                        //Contains atleast a staing
                        result = result.Where(r => r.Name_sPDF2.ToUpper().Contains(txtKeyWord.Text.ToUpper())).ToList<SPDF>();
                    }
                }
                else
                {
                    result = result.Where(r => r.Name_sPDF2.ToUpper().Contains(txtKeyWord.Text.ToUpper())).ToList<SPDF>();
                }
            }
            if (chkIsNOTC2ISO.IsChecked.GetValueOrDefault())
            {
                // This keeps only items that are not C2ISO and have no C2ISOSource text. It also
                // applies after the keyword filter.
                result = result.Where(r => !r.IsC2ISO && r.C2ISOSource == "").ToList<SPDF>();
            }
            lstsPDFs.ItemsSource = result;
        }

        private void chkIsNOTC2ISO_Click(object sender, RoutedEventArgs e)
        {
            // Reruns the whole filter so that the keyword and check box conditions are combined.
            txtKeyWord_TextChanged(null, null);
        }

    }
}
