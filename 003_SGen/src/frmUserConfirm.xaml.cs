/*
 * Asks the user to confirm an action on one segment, SEGM_ID, of an SGen model drawn in an
 * FrmSGenPlot window, and shows which downstream branch segments the answer would affect. On each
 * activation it repaints segments that were selected in their default color, paints the target
 * segment in its selection color, and highlights the branch IDs that ReturnBranchIDsatDownStream
 * returns for the two checkbox flags. In Reverse mode, clicking a checkbox clears that highlight
 * and rebuilds it from the new flags. The Yes/No buttons set one of four exclusive answer flags
 * and mark the dialog confirmed, while any other close counts as cancelled. The caller sets
 * SEGM_ID, the messages and IsChecked1/2 before showing the window and reads the flags after it
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace S_Gen
{
    public partial class FrmUserConfirm : Window
    {
       
        /// <summary>
        /// Only the Reverse value makes checkbox clicks update the flags and the highlight.
        /// </summary>
        public FlagUserConfirmForms FlagUserConfirmForm;

        FrmSGenPlot frmSGenPlot;


        /// <summary>
        /// Stays null until Window_Activated fills it, so Window_Closing and cmdZoom_Click rely on
        /// the window having been activated.
        /// </summary>
        private List<int> sEGM_IDs_Branches;
        public List<int> SEGM_IDs_Branches
        {
            get
            {
                return sEGM_IDs_Branches;
            }
        }

        public SGen sGen;

        private bool isYes = false;

        private bool isYesforAllNext = false;

        private bool isNo = false;

        private bool isNoforAllNext = false;

        private bool istheLast = false;

        /// <summary>
        /// Set only by the four answer buttons; Window_Closing turns it into IsCancelled.
        /// </summary>
        private bool isconfirmed = false;

        private bool isCancelled = false;

        public int SEGM_ID = 0;

        public FrmUserConfirm(FlagUserConfirmForms flagUserConfirmForm, FrmSGenPlot frm, SGen _sgen)
        {
            InitializeComponent();
            this.FlagUserConfirmForm = flagUserConfirmForm;
            this.frmSGenPlot = frm;
            this.sGen = _sgen;
        }

        public string Msg
        {
            set
            {
                this.txtMsg.Text = value;
            }
        }


        public string ChkMsg1
        {
            set
            {
                // Blank or whitespace-only text collapses the checkbox, so it takes no layout
                // space, instead of showing an empty box.
                if (value.Trim() != "")
                {
                    this.chkBox1.Content = value;
                    this.chkBox1.Visibility = Visibility.Visible;
                }
                else
                {
                    this.chkBox1.Visibility = Visibility.Collapsed;
                }
            }
        }

        public string ChkMsg2
        {
            set
            {
                if (value.Trim() != "")
                {
                    this.chkBox2.Content = value;
                    this.chkBox2.Visibility = Visibility.Visible;
                }
                else
                {
                    this.chkBox2.Visibility = Visibility.Collapsed;

                }
            }
        }

        public bool IsYes
        {
            get
            {
                return isYes;
            }
            set
            {
                this.isYes = value;
            }
        }

        public bool IsYesforAllNext
        {
            get
            {
                return isYesforAllNext;
            }
            set
            {
                this.isYesforAllNext = value;
            }
        }

        public bool IsNo
        {
            get
            {
                return isNo;
            }
            set
            {
                this.isNo = value;
            }
        }

        public bool IsNoforAllNext
        {
            get
            {
                return isNoforAllNext;
            }
            set
            {
                this.isNoforAllNext = value;
            }
        }

        /// <summary>
        /// These are copied into the boxes on activation and passed to ReturnBranchIDsatDownStream;
        /// only Reverse mode writes the boxes' states back into them.
        /// </summary>
        public bool IsChecked1 { get; set; }
        public bool IsChecked2 { get; set; }

        public bool IsEnabled_chkBox1
        {
            set
            {
                // Only disabling is handled; assigning true leaves an already disabled, gray box
                // as it is.
                if (value == false)
                {
                    this.chkBox1.IsEnabled = false;
                    this.chkBox1.Foreground = Brushes.Gray;
                }
            }
        }
        public bool IsEnabled_chkBox2
        {
            set
            {
                if (value == false)
                {
                    this.chkBox2.IsEnabled = false;
                    this.chkBox2.Foreground = Brushes.Gray;
                }
            }
        }

        public bool IsCancelled
        {
            get { return isCancelled; }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (int sEGM_ID in sEGM_IDs_Branches)
            {
                Segment segment = this.sGen.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
                segment.HighlightCancel();
            }
            // Closing by any route other than an answer button, including the title-bar close,
            // leaves IsCancelled true.
            if (this.isconfirmed)
            {
                this.isCancelled = false;
            }
            else
            {
                this.isCancelled = true;
            }
        }

        /// <summary>
        /// Activated fires each time the window regains focus, not only on first show. The boxes
        /// are reset from IsChecked1/2 and the highlight is rebuilt every time, so outside Reverse
        /// mode any clicks on the boxes are lost.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e) //for init load condition
        {
            chkBox1.IsChecked = IsChecked1;
            chkBox2.IsChecked = IsChecked2;

            //cancel all Segments that are highlighted

            foreach (Segment segment in sGen.Segments.Where(r => r.IsSelected))
            {
               // Restores the default color (DColor) on the 3D elements of every segment currently
               // marked selected.
               foreach (EL_3D el_3d in sGen.EL_3Ds.Where(r => r.SEGM_ID == segment.SEGM_ID))
                {
                    el_3d.V3D.Fill = el_3d.DColor; 
                }

            }

            //highlight those segments selection based on branches selection
            foreach (EL_3D el_3d in this.sGen.EL_3Ds.Where(r => r.SEGM_ID == this.SEGM_ID))
            {
                el_3d.V3D.Fill = el_3d.SColor;
            }

            // First() throws if no segment has this SEGM_ID, so SEGM_ID must name an existing
            // segment.
            this.sEGM_IDs_Branches = this.sGen.Segments.Where(r => r.SEGM_ID == this.SEGM_ID).First().ReturnBranchIDsatDownStream(this.IsChecked1, this.IsChecked2);
            foreach (int sEGM_ID in this.sEGM_IDs_Branches)

            {
                Segment segment = this.sGen.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
                segment.Highlight();
            }

        }

        private void chkBox_Click(object sender, RoutedEventArgs e)
        {

            if (this.FlagUserConfirmForm == FlagUserConfirmForms.Reverse)
            {
                //before checkbox changed.cancel all previous highlight section
                List<int> cancel_sEGM_IDs_Branches = this.sGen.Segments.Where(r => r.SEGM_ID == this.SEGM_ID).First().ReturnBranchIDsatDownStream(this.IsChecked1, this.IsChecked2);
                foreach (int sEGM_ID in cancel_sEGM_IDs_Branches)
                {
                    Segment segment = this.sGen.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
                    segment.HighlightCancel();
                }


                // The flags are read only after the old highlight is cleared, because that list
                // was rebuilt from the previous flag values.
                this.IsChecked1 = chkBox1.IsChecked.Value;
                this.IsChecked2 = chkBox2.IsChecked.Value;
                this.sEGM_IDs_Branches = this.sGen.Segments.Where(r => r.SEGM_ID == this.SEGM_ID).First().ReturnBranchIDsatDownStream(this.IsChecked1, this.IsChecked2);
                //highlight branches by selection
                foreach (int sEGM_ID in this.sEGM_IDs_Branches)
                {
                    Segment segment = this.sGen.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
                    segment.Highlight();
                }
            }
        }

        private void cmdZoom_Click(object sender, RoutedEventArgs e)
        {
            // This is not a copy: SEGM_ID is appended to sEGM_IDs_Branches itself, so the
            // scrollbar zoom and Window_Closing also include it afterwards. Each further click
            // adds it again.
            List<int> sEGM_IDs_zoomoutall = this.sEGM_IDs_Branches;
            sEGM_IDs_zoomoutall.Add(this.SEGM_ID);
            frmSGenPlot.ZoomSEGMs(sEGM_IDs_zoomoutall);
            // Value is set before the bar is enabled, so a bar that is still disabled ignores this
            // change in scrbarZoom_ValueChanged.
            scrbarZoom.Value = 1;
            scrbarZoom.IsEnabled = true;
            scrbarZoom.Background = Brushes.SkyBlue;
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isCancelled = true;
            this.Close();
        }

        private void scrbarZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.scrbarZoom.IsEnabled == true)

            {
                // The zoom factor is (10 + Value) / 10, so Value 0 gives 1.0, Value 1 gives 1.1
                // and Value 10 gives 2.0.
                frmSGenPlot.ZoomSEGMs(this.SEGM_IDs_Branches, (10 + scrbarZoom.Value) / 10);
            }
        }

        /// <summary>
        /// Each answer button sets exactly one of the four flags and isconfirmed before closing, so
        /// Window_Closing leaves IsCancelled false.
        /// </summary>
        private void cmdYes_Click(object sender, RoutedEventArgs e)
        {
            this.isYes = true;
            this.isYesforAllNext = false;
            this.isNo = false;
            this.isNoforAllNext = false;
            this.isconfirmed = true;
            this.Close();
        }
        private void cmdYesforAll_Click(object sender, RoutedEventArgs e)
        {
            this.isYes = false;
            this.isYesforAllNext = true;
            this.isNo = false;
            this.isNoforAllNext = false;
            this.isconfirmed = true;
            this.Close();
        }
        private void cmdNo_Click(object sender, RoutedEventArgs e)
        {
            this.isYes = false;
            this.isYesforAllNext = false;
            this.isNo = true;
            this.isNoforAllNext = false;
            this.isconfirmed = true;
            this.Close();
        }
        private void cmdNoforAll_Click(object sender, RoutedEventArgs e)
        {
            this.isYes = false;
            this.isYesforAllNext = false;
            this.isNo = false;
            this.isNoforAllNext = true;
            this.isconfirmed = true;
            this.Close();
        }
    }    
}
