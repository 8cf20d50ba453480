/*
 * Hosts a 3D plot window for an SReport. The constructor fills three combo boxes from one shared
 * SPDF list, one of them on the parent FrmSReport. It also hooks load-grid row shading and system
 * power events. The IsReviewOn setter resets the colours and visibility of the report's elements
 * and supports, so sReport must be assigned before that setter or COOR_UNIT_L is used. Closing the
 * window only hides it, so the same instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using RalleTro;
using RalleTro.Steel;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Report
{
    public partial class FrmSReportPlotView : Window 
    {
        public RalleTro.Tools.SReport sReport;
        /// <summary>
        /// Reads through sReport, so it throws a NullReferenceException while sReport is still
        /// null.
        /// </summary>
        public RalleTro.Tools.Unit_Ls COOR_UNIT_L { get { return sReport.COOR_UNIT_L;} }

        ShiftStressModel shiftStressModel { get; set; }

        /// <summary>
        /// Ten brushes kept in a fixed order.
        /// </summary>
        List<Brush> colors = new List<Brush>
        {
        Brushes.Red,       // Red
        Brushes.Orange,    // Orange
        Brushes.Yellow,    // Yellow
        Brushes.Green,     // Green
        Brushes.Navy,      // Navy
        Brushes.Purple,    // Violet (Purple)
        Brushes.Magenta,       // Indigo (Magenta)
        Brushes.Brown,     // Brown
        Brushes.Cyan,      // Cyan
        Brushes.Blue       // Blue
        };

        List<SPDF> sPDFs = new List<SPDF>();
        List<COOR_3D> cOOR_3Ds = new List<COOR_3D>();
        public bool IsViewDim = true;
        List<NODE_3D> nODE_3Ds = new List<NODE_3D>();
        List<DIM_3D> dIM_3Ds = new List<DIM_3D>();
        public List<StrSteel> StrSteels = new List<StrSteel>();
        List<SteelMember3D> colBEAM_3Ds = new List<SteelMember3D>();
        List<EL_PRITERO> eL_3DMs_sGenMs;
        List<SUPP_PRITERO> sUPP_3DMs_sGenMs;
        List<SLOADS_3D> sLOADS_3Ds = new List<SLOADS_3D>();
        List<DISPL_3D> dISPL_3Ds = new List<DISPL_3D>();
        public List<RESTNOTE_3D> RESTNOTE_3Ds = new List<RESTNOTE_3D>();
        public List<ELNOTE_3D> ELNOTE_3Ds = new List<ELNOTE_3D>();
        public ViewOptions ViewOptions = new ViewOptions();

        public FrmSReport frmSReport;
        public FrmSReportReview frmSReportReview;

        bool isReviewOn = false;

        /// <summary>
        /// Only the change to false does any work. Each element and support is unhidden and its
        /// RColor is cleared. Its fill goes back to its default colour unless it is selected, so a
        /// selection highlight survives leaving review.
        /// </summary>
        public bool IsReviewOn { get {return isReviewOn;} 
            set {
                isReviewOn = value; 
                if (!isReviewOn) {
                    foreach (var d in sReport.EL_3DMs) {
                        if (!d.IsSelected)  d.V3D.Fill = d.DColor;
                        d.RColor = null;
                        d.V3D.Visible = true;
                    }
                    foreach (var s in sReport.SUPP_3DMs) { 
                        // A support owns several visuals, and each one is restored from its own
                        // DColor.
                        foreach (var v in s.V3Ds) {
                            if (!s.IsSelected) v.Fill = v.DColor;
                            v.Visible = true;
                        }
                        s.RColor = null;
                    }
                } 
            } }


        DateTime mouseclickstartTime = DateTime.MinValue;
        DateTime cmfrozenbyTime = DateTime.MinValue;

        SPDF sPDF;
        SPDF sPDF_Pre;
        DIM_3D dIM_3D;

        /// <summary>
        /// Both arguments are kept as references. The caller's list is the same object as sPDFs,
        /// and _frmSReport must be non-null because its combo box is refreshed here.
        /// </summary>
        public FrmSReportPlotView(List<SPDF> _sPDFs, FrmSReport _frmSReport)
        {
            InitializeComponent();

            sPDFs = _sPDFs;
            frmSReport = _frmSReport;
            List<int>  il = new List<int>();

            SPDF.UpdateComboBoxforsPDFs(cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(frmSReport.cmbsPDF, sPDFs);
            SPDF.UpdateComboBoxforsPDFs(cmbsPDF2, sPDFs);

            // Row containers exist only after the grid generates them, so shading is done from
            // this event and not at load time.
            grdLoads.ItemContainerGenerator.StatusChanged += grdLoads_ItemContainerGenerator_StatusChanged;
         
            // The grForJS panel shows only when the Windows user name is exactly this string;
            // otherwise it is collapsed and takes no layout space.
            if (System.Windows.Forms.SystemInformation.UserName=="DevUser") grForJS.Visibility = Visibility.Visible; else grForJS.Visibility= Visibility.Collapsed;

            Microsoft.Win32.SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Minimizes on suspend and restores on resume; other power modes leave the window as
            // it is.
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                // System is going to sleep
                this.WindowState = WindowState.Minimized;
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                // System is waking up
                this.WindowState = WindowState.Normal;
            }
        }

        private void grdLoads_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Runs only once generation is complete, because before that ContainerFromItem would
            // return nothing for most rows.
            if (grdLoads.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // 모든 항목이 컨테이너로 생성된 후 CASE가 "MAX"인 항목의 색상을 변경
                foreach (var item in grdLoads.Items)
                {
                    // Every item must be a LOADS_TBL, or the as-cast yields null and reading CASE
                    // throws.
                    if ((item as LOADS_TBL).CASE == "MAX")
                    {
                        // A virtualized row that is not realized yields null and is skipped. It
                        // gets shaded when its container is generated later.
                        DataGridRow ls = (DataGridRow)grdLoads.ItemContainerGenerator.ContainerFromItem(item);

                        if (ls != null)
                        {
                            ls.Background= Brushes.LightGray;
                        }
                    }
                    else
                    {
                        // Non-MAX rows are set back to white explicitly, so a reused row container
                        // does not keep a gray background.
                        DataGridRow ls = (DataGridRow)grdLoads.ItemContainerGenerator.ContainerFromItem(item);

                        if (ls != null)
                        {
                            ls.Background = Brushes.White;
                        }

                    }

                }
            }
        }







        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
                // Cancelling the close keeps the window object alive and only hides it, so the
                // user's close never reaches Window_Closed.
                e.Cancel = true;
                this.Visibility = System.Windows.Visibility.Hidden;
        }
    }
    
}
