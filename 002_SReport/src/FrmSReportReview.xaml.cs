/*
 * A WPF review window turns a loaded SReport into nine review tables and per-line listings for
 * checking a stress report. Assigning sReport copies the report path and date, resets the material
 * filters, fills every review table through its type's TableFill, then refreshes or opens the
 * temperature tab. The checkbox handlers keep string selection lists in which "All" marks an
 * unfiltered choice and then ask for the material list to be rebuilt. Closing only hides the
 * window and clears the plot view's IsReviewOn flag, so one instance is reused.
 * UpdateTempListPerLineNo builds its GridView columns at run time from configuration flags and
 * data content.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Schema;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Report
{
    /// <summary>
    /// FrmSReportReview.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSReportReview : Window
    {
        // Declare  ////////////////////////
        #region Report Review
        List<REVIEW_TEMP_TBL> rEVIEW_TEMP_TBLs = new List<REVIEW_TEMP_TBL>();
        /// <summary>
        /// Each review list, including the temperature list above, is passed to the matching
        /// TableFill each time sReport is set; these fields are not reassigned here, so the same
        /// instances persist for the window's life.
        /// </summary>
        List<REVIEW_PRES_TBL> rEVIEW_PRES_TBLs = new List<REVIEW_PRES_TBL>();
        List<REVIEW_PIPE_TBL> rEVIEW_PIPE_TBLs = new List<REVIEW_PIPE_TBL>();
        List<REVIEW_SUPP_TBL> rEVIEW_SUPP_TBLs = new List<REVIEW_SUPP_TBL>();
        List<REVIEW_SUPPI_TBL> rEVIEW_SUPPI_TBLs = new List<REVIEW_SUPPI_TBL>();
        List<REVIEW_DISP_TBL> rEVIEW_DISP_TBLs = new List<REVIEW_DISP_TBL>();
        List<REVIEW_STRESS_TBL> rEVIEW_STRESS_TBLs = new List<REVIEW_STRESS_TBL>();
        List<REVIEW_FLANGE_TBL> rEVIEW_FLANGE_TBLs = new List<REVIEW_FLANGE_TBL>();
        List<REVIEW_RB_TBL> rEVIEW_RB_TBLs = new List<REVIEW_RB_TBL>();

        /// <summary>
        /// Selection lists start as { "All" }. Checking "All" resets a list to just "All", checking
        /// a specific value adds it and removes "All", and unchecking removes only that value, so a
        /// list can end up empty.
        /// </summary>
        List<string> nPSs_Matl_Selected = new List<string> { "All" };
        List<string> sCHs_Matl_Selected = new List<string> { "All" };
        List<string> lINECLASSs_Matl_Selected = new List<string> { "All" };

        /// <summary>
        /// These start in the same "All" state, but only the three material lists are reset by the
        /// sReport setter.
        /// </summary>
        List<string> nPSs_Supp_Selected = new List<string> { "All" };
        List<string> lCases_Supp_Selected = new List<string> { "All" };

        List<string> nPSs_Disp_Selected = new List<string> { "All" };
        List<string> lCases_Disp_Selected = new List<string> { "All" };

        List<string> lCaseGroups_Stress_Selected = new List<string> { "All" };

        List<string> nPSs_Flg_Selected = new List<string> { "All" };
        List<string> pRatings_Flg_Selected = new List<string> { "All" };
        List<string> lCases_Flg_Selected = new List<string> { "All" };

        List<string> nPSs_RB_Selected = new List<string> { "All" };
        List<string> pRatings_RB_Selected = new List<string> { "All" };

        public FrmSReportPlotView frmSReportPlotView { get; set; }

        /// <summary>
        /// Cleared by the sReport setter together with disabling the temperature zoom buttons.
        /// </summary>
        List<int> eL_IDs_forReview = new List<int> { };
        int sNODE_forReview = 0;

        public string ReportFileFullPath = "";
        public DateTime FDate = DateTime.MinValue;
        public bool IsExcludeRefModel { get; set; } = false;

        int eL_ID_forReview = 0;
        public bool IsC2ISO_IgnoreZeroAndLessGap { get; set; } = true;
        public double C2ISO_StdGap { get; set; } = 3;

        /// <summary>
        /// Used both as the temperature column header and, with "_STR" appended, as the name of the
        /// EL_PRITERO property read by reflection: "T1" reads T1_STR.
        /// </summary>
        string tEMP_CASE = "T1";
        string pRES_CASE = "P1";
        #endregion
        // End of Declare

        // Constructor  ////////////////////////
        private SReport _sReport;
        /// <summary>
        /// Order matters: tables are filled with the current IsExcludeRefModel, so that flag must
        /// be set before assigning a report. Assigning null stores null and returns, leaving the
        /// previous tables, path and filters as they were.
        /// </summary>
        public SReport sReport
        {
            get { return _sReport; }
            set
            {
                _sReport = value;

                if (_sReport == null) return;

                ReportFileFullPath = _sReport.ReportFileFullPath;
                FDate = _sReport.FDate;

                nPSs_Matl_Selected.Clear();
                nPSs_Matl_Selected.Add("All");
                sCHs_Matl_Selected.Clear();
                sCHs_Matl_Selected.Add("All");
                lINECLASSs_Matl_Selected.Clear();
                lINECLASSs_Matl_Selected.Add("All");

                // Build REVIEW Tables  ////////////
                REVIEW_TEMP_TBL.TableFill(_sReport, rEVIEW_TEMP_TBLs, IsExcludeRefModel);
                REVIEW_PRES_TBL.TableFill(_sReport, rEVIEW_PRES_TBLs, IsExcludeRefModel);
                REVIEW_PIPE_TBL.TableFill(_sReport, rEVIEW_PIPE_TBLs, IsExcludeRefModel);
                REVIEW_SUPP_TBL.TableFill(_sReport, rEVIEW_SUPP_TBLs, IsExcludeRefModel);
                REVIEW_SUPPI_TBL.TableFill(_sReport, rEVIEW_SUPPI_TBLs, IsExcludeRefModel);
                REVIEW_FLANGE_TBL.TableFill(_sReport, rEVIEW_FLANGE_TBLs, IsExcludeRefModel);
                REVIEW_RB_TBL.TableFill(_sReport, rEVIEW_RB_TBLs, IsExcludeRefModel);
                REVIEW_DISP_TBL.TableFill(_sReport, rEVIEW_DISP_TBLs, IsExcludeRefModel);
                REVIEW_STRESS_TBL.TableFill(_sReport, rEVIEW_STRESS_TBLs, IsExcludeRefModel);
                //////////////////// End of Built

                if (tcReview.SelectedItem == tbTEMP)
                {
                    // Assigning the already selected tab would not change the selection, so the
                    // list is refreshed directly and the review selection, zoom buttons and
                    // collected IDs are reset.
                    UpdateTempList(IsExcludeRefModel);

                    lstReviewTemperature.SelectedItem = null;
                    cmdZoomGroup_Temp.IsEnabled = false;
                    cmdZoomOnebyOne_Temp.IsEnabled = false;
                    eL_IDs_forReview.Clear();
                }
                else
                    tcReview.SelectedItem = tbTEMP;
            }
        }

        /// <summary>
        /// The report is assigned through the property after InitializeComponent, because the
        /// setter touches tcReview and other controls; frmSReportPlotView is still null while that
        /// setter runs. The handler is attached to the static SystemEvents.PowerModeChanged event.
        /// </summary>
        public FrmSReportReview(SReport _sReport, FrmSReportPlotView _frmSReportPlotView)
        {
            InitializeComponent();

            sReport = _sReport;
            frmSReportPlotView = _frmSReportPlotView;

            this.Topmost = true;

            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        /// <summary>
        /// Minimizes on suspend and sets Normal on resume, so a window that was maximized comes
        /// back restored; other modes such as StatusChange are ignored.
        /// </summary>
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Monitor overall the computer power status.
            if (e.Mode == PowerModes.Suspend)
            {
                this.WindowState = WindowState.Minimized;
            }
            else if (e.Mode == PowerModes.Resume)
            {
                this.WindowState = WindowState.Normal;
            }
        }
        // End of Constructor

        // Window Event  ////////////////////////
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Default minimum displacement values depend on the length unit: 3, 50 and 25 for mm,
            // otherwise 0.125, 2 and 1.
            if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
            {
                txtMinDisp_Sagging.Text = "3";
                txtMinDisp_MaxAxial.Text = "50";
                txtMinDisp_MaxLateral.Text = "25";
            }
            else
            {
                txtMinDisp_Sagging.Text = "0.125";
                txtMinDisp_MaxAxial.Text = "2";
                txtMinDisp_MaxLateral.Text = "1";
            }

            UpdateTempList(IsExcludeRefModel);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps the instance alive for reuse;
            // frmSReportPlotView must be set by now, since it is dereferenced here.
            e.Cancel = true;

            frmSReportPlotView.IsReviewOn = false;
            this.Hide();
        }
        // End of Window Event

        // NPS, SCH, LINECLASS Click Event  ////////////////////////
        private void chkNPS_Matl_Click(object sender, RoutedEventArgs e)
        {
            // Trace: with { "All" }, checking "8" gives { "All", "8" }, then removing "All" leaves
            // { "8" }; unchecking "8" leaves an empty list.
            string temp = (sender as CheckBox).Content.ToString();

            if ((sender as CheckBox).IsChecked == true)
            {
                if ((sender as CheckBox).Content.ToString() == "All")
                {
                    nPSs_Matl_Selected.Clear();

                    nPSs_Matl_Selected.Add("All");
                }
                else
                {
                    nPSs_Matl_Selected.Add((sender as CheckBox).Content.ToString());
                    nPSs_Matl_Selected.Remove("All");
                }
            }
            else
            {
                nPSs_Matl_Selected.Remove((sender as CheckBox).Content.ToString());
            }

            UpdateMatlList(IsExcludeRefModel);
        }

        private void chkSch_Matl_Click(object sender, RoutedEventArgs e)
        {
            string temp = (sender as CheckBox).Content.ToString();

            // Checking "All" runs both blocks: the first resets to { "All" }, the second adds
            // another "All" and removes one, leaving { "All" }.
            if ((sender as CheckBox).IsChecked == true && (sender as CheckBox).Content.ToString() == "All")
            {
                sCHs_Matl_Selected.Clear();

                sCHs_Matl_Selected.Add("All");
            }

            if ((sender as CheckBox).IsChecked == true)
            {
                sCHs_Matl_Selected.Add((sender as CheckBox).Content.ToString());
                sCHs_Matl_Selected.Remove("All");
            }
            else
            {
                sCHs_Matl_Selected.Remove((sender as CheckBox).Content.ToString());
            }

            UpdateMatlList(IsExcludeRefModel);
        }

        private void chkLineClass_Matl_Click(object sender, RoutedEventArgs e)
        {
            string temp = (sender as CheckBox).Content.ToString();

            // Same two-step sequence as the schedule handler, so checking "All" also ends with {
            // "All" }.
            if ((sender as CheckBox).IsChecked == true && (sender as CheckBox).Content.ToString() == "All")
            {
                lINECLASSs_Matl_Selected.Clear();

                lINECLASSs_Matl_Selected.Add("All");
            }

            if ((sender as CheckBox).IsChecked == true)
            {
                lINECLASSs_Matl_Selected.Add((sender as CheckBox).Content.ToString());
                lINECLASSs_Matl_Selected.Remove("All");
            }
            else
            {
                lINECLASSs_Matl_Selected.Remove((sender as CheckBox).Content.ToString());
            }

            UpdateMatlList(IsExcludeRefModel);
        }
        // End of Click Event

        // Test  ////////////////////////
        private void cmdTest_Click(object sender, RoutedEventArgs e)
        {
            // Rerunning the load handler resets the three displacement text boxes to their unit
            // defaults and refreshes the temperature list.
            Window_Loaded(null, null);
        }

        private void chkStandardNPSOnly_Matl_Click(object sender, RoutedEventArgs e)
        {
            UpdateMatlList(IsExcludeRefModel);
        }
        // End of Test

        // PLD for Report Review  ////////////////////////
        public void UpdateTempListPerLineNo(bool isExcludeRefModel)
        {
            // Without a report the list keeps whatever view it already had.
            if (sReport == null) return;

            // A fresh GridView on every call rebuilds all columns, so configuration changes take
            // effect on the next refresh.
            GridView gridView = new GridView();

            lstReviewTemperaturePerLineNo.View = gridView;

            // AREA and PIPE SPEC columns appear only when the plot view is present and its
            // configuration flag converts to true.
            if (frmSReportPlotView != null && frmSReportPlotView.frmSReport.config_SReport.CHKAREAUSED.ToBool())
            {
                gridView.Columns.Add(new GridViewColumn() { Header = "AREA", DisplayMemberBinding = new Binding("LINE_AREA") });
            }
            gridView.Columns.Add(new GridViewColumn() { Header = "LINE NO", DisplayMemberBinding = new Binding("LINE_NO") });

            if (frmSReportPlotView != null && frmSReportPlotView.frmSReport.config_SReport.CHKPIPESPECUSED.ToBool())
            {
                gridView.Columns.Add(new GridViewColumn() { Header = "PIPE SPEC", DisplayMemberBinding = new Binding("LINE_PIPESPEC") });
            }

            // No DisplayMemberBinding is set here, since in WPF it takes precedence over
            // CellTemplate; the right-aligned TextBlock template supplies the binding instead.
            gridView.Columns.Add(new GridViewColumn() { Header = tEMP_CASE });
            gridView.Columns.Last().CellTemplate = new DataTemplate();
            var factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            factory.SetBinding(TextBlock.TextProperty, new Binding("C2_TEMP"));
            gridView.Columns.Last().CellTemplate.VisualTree = factory;

            // The project design and operating columns, tinted light yellow, are added only if
            // some element has a value other than "-". The test scans all of sReport.EL_3DMs, so a
            // column can appear even when every remaining row shows "-" after reference-model
            // exclusion.
            if (sReport.EL_3DMs.Where(r => r.DGN_TEMP != "-").Count() > 0)
            {
                gridView.Columns.Add(new GridViewColumn() { Header = "PRJ DGN T" });
                gridView.Columns.Last().CellTemplate = new DataTemplate();
                factory = new FrameworkElementFactory(typeof(TextBlock));
                factory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                factory.SetValue(TextBlock.BackgroundProperty, Brushes.LightYellow);
                factory.SetBinding(TextBlock.TextProperty, new Binding("DGN_TEMP"));
                gridView.Columns.Last().CellTemplate.VisualTree = factory;
            }
            if (sReport.EL_3DMs.Where(r => r.OPER_TEMP != "-").Count() > 0)
            {
                gridView.Columns.Add(new GridViewColumn() { Header = "PRJ OPER T" });
                gridView.Columns.Last().CellTemplate = new DataTemplate();
                factory = new FrameworkElementFactory(typeof(TextBlock));
                factory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                factory.SetValue(TextBlock.BackgroundProperty, Brushes.LightYellow);
                factory.SetBinding(TextBlock.TextProperty, new Binding("OPER_TEMP"));
                gridView.Columns.Last().CellTemplate.VisualTree = factory;
            }

            List<EL_PRITERO> eL_3DMs_1 = sReport.EL_3DMs;
            // Excluding the reference model keeps only elements whose EL_REF_FID is not -1.
            if (isExcludeRefModel)
            {
                eL_3DMs_1 = eL_3DMs_1.Where(r => r.EL_TBL.EL_REF_FID != -1).ToList();
            }

            // The temperature is read by reflection from the property named tEMP_CASE + "_STR",
            // which must exist on the runtime type. Distinct compares all six anonymous-type
            // fields by value, so two elements on one line with the same area, spec and
            // temperatures collapse to one row, while a different temperature gives a second row.
            // Rows are sorted by LINE_NO, then by the temperature value.
            var q = eL_3DMs_1.Select(r => new { r.LINE_AREA, r.LINE_PIPESPEC, r.LINE_NO, C2_TEMP = r.GetType().GetProperty(tEMP_CASE + "_STR").GetValue(r), r.DGN_TEMP, r.OPER_TEMP }).OrderBy(r => r.LINE_NO).ThenBy(r => r.C2_TEMP).Distinct();

            // The query is deferred, so the elements are read and sorted when the list enumerates
            // ItemsSource, not at this assignment.
            lstReviewTemperaturePerLineNo.ItemsSource = q;
        }
        // End of PLD
    }
}
