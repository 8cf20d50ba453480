/*
 * Charts and counts stress-analysis progress from a list of SPDF records, once per record and once
 * per stress file. The constructor keeps the records, then folds them into SFILE_TBL rows in three
 * ordered passes grouped by STRESSFILE, each pass checking names added by earlier ones. CreatePlot
 * and CreatePlot_System each pick the weekly or monthly builder from optMonthly and then write the
 * count text boxes. Every builder turns dates into sorted buckets, fills gaps between them, counts
 * and accumulates per bucket into progressItem rows, and assigns a fresh OxyPlot model to
 * graphMonthly or graphMonthly_System. The click handlers rerun the same builders on the stored
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq.Expressions;
using System.Data.SQLite;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using RalleTro;
using System.Globalization;
using RalleTro.Extensions;
using OxyPlot.Legends;
using System.ComponentModel;
using RalleTro.Tools;


namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmStatistics.xaml
    /// </summary>
    public partial class FrmStatistics : Window
    {
        /// <summary>
        /// Records passed in by the caller; only the reference is stored, so every later count and
        /// chart reads the caller's list as it is when the builder runs.
        /// </summary>
        private List<SPDF> sPDFs;
        /// <summary>
        /// Per-stress-file rows built once in the constructor; a stress file with records in more
        /// than one pass gets its plain-name row plus rows with "_SS" or "_NEW" appended, and each
        /// row counts on its own in the system charts.
        /// </summary>
        private List<SFILE_TBL> SFILE_TBLs = new List<SFILE_TBL>();

        /// <summary>
        /// Needs a non-null list; an empty one gives no SFILE_TBL rows, no chart model and counts
        /// of "0 ea".
        /// </summary>
        public FrmStatistics(List<SPDF> _sPDFs)
        {
            // Must run first because both plot methods read optMonthly and write the text boxes
            // and graph controls created here.
            InitializeComponent();

            sPDFs = _sPDFs;


            // First pass: latest stressed records grouped by STRESSFILE give one row per group,
            // carrying the group's earliest Date_Design and latest Date_Stress; no name exists
            // yet, so no lookup is needed.
            SFILE_TBLs.Clear();
            //Desing Only latest Revision SFILE Statistics
            foreach (var r1 in sPDFs.Where(r => r.IsStressed && r.IsLatest).GroupBy(r => r.STRESSFILE).Select(gr => new { SFILE_NAME = gr.Key, Date_Design_System = gr.Min(x => x.Date_Design), Date_Stress_System = gr.Max(x => x.Date_Stress) }))
            {
                SFILE_TBLs.Add(new SFILE_TBL(r1.SFILE_NAME));
                // Last() is the row just added, so the assignments below fill that row.
                var ii = SFILE_TBLs.Last();
                ii.IsLatest = true;
                ii.IsStressed = true;
                ii.Date_Design = r1.Date_Design_System;
                ii.Date_Stress = r1.Date_Stress_System;
            }


            //Desing Only superseded Revisions
            foreach (var r1 in sPDFs.Where(r => r.IsStressed && !r.IsLatest).GroupBy(r => r.STRESSFILE).Select(gr => new { SFILE_NAME = gr.Key, Date_Design_System = gr.Min(x => x.Date_Design), Date_Stress_System = gr.Max(x => x.Date_Stress) }))
            {
                // Second pass: superseded stressed records, again one group per STRESSFILE with
                // earliest design and latest stress date; the lookup matches a row from the first
                // pass by exact name.
                var ii = SFILE_TBLs.FirstOrDefault(r => r.SFILE_NAME == r1.SFILE_NAME);
                if (ii == null)
                {
                    // No latest row for this name, so the superseded group gets the plain name
                    // with IsLatest false.
                    SFILE_TBLs.Add(new SFILE_TBL(r1.SFILE_NAME));
                    var jj = SFILE_TBLs.Last();
                    jj.IsLatest = false;
                    jj.IsStressed = true;
                    jj.Date_Design = r1.Date_Design_System;
                    jj.Date_Stress = r1.Date_Stress_System;
                }
                else
                {
                    // A new row is added instead of changing the existing one, so the latest row
                    // keeps its own dates; e.g. name A with both latest and superseded stressed
                    // records gives rows A and A_SS.
                    SFILE_TBLs.Add(new SFILE_TBL(r1.SFILE_NAME + "_SS"));
                    var jj = SFILE_TBLs.Last();
                    jj.IsLatest = false;
                    jj.IsStressed = true;
                    jj.Date_Design = r1.Date_Design_System;
                    jj.Date_Stress = r1.Date_Stress_System;
                }
            }

            //Desing Only latest Revision SFILE Statistics
            foreach (var r1 in sPDFs.Where(r => !r.IsStressed).GroupBy(r => r.STRESSFILE).Select(gr => new { SFILE_NAME = gr.Key, Date_Design_System = gr.Min(x => x.Date_Design) }))
            {
                // Third pass: unstressed records of any revision grouped by STRESSFILE, carrying
                // only the earliest design date; Date_Stress is not assigned here. The lookup
                // compares plain names, so an existing A_SS row does not count as A.
                var ii = SFILE_TBLs.FirstOrDefault(r => r.SFILE_NAME == r1.SFILE_NAME);
                if (ii == null)
                {
                    SFILE_TBLs.Add(new SFILE_TBL(r1.SFILE_NAME));
                    var jj = SFILE_TBLs.Last();
                    jj.IsLatest = true;
                    jj.IsStressed = false;
                    jj.Date_Design = r1.Date_Design_System;
                }
                else
                {
                    // Taken when either earlier pass already made a plain-name row; e.g. A
                    // stressed latest, A superseded stressed and A unstressed give A, A_SS and
                    // A_NEW, while A only in the second pass gives A and A_NEW.
                    SFILE_TBLs.Add(new SFILE_TBL(r1.SFILE_NAME + "_NEW"));
                    var jj = SFILE_TBLs.Last();
                    jj.IsLatest = true;
                    jj.IsStressed = false;
                    jj.Date_Design = r1.Date_Design_System;
                }
            }


            // SFILE_TBLs is complete at this point; CreatePlot_System reads it, so this call must
            // stay after the three passes.
            CreatePlot();
            CreatePlot_System();
        }

        /// <summary>
        /// Builds a fixed sample of two four-bar series on a category axis and assigns it to
        /// graphMonthly, replacing that chart's model; it reads neither sPDFs nor SFILE_TBLs.
        /// </summary>
        void CreatePlotforTest() {
            var legend1 = new Legend { LegendPlacement = LegendPlacement.Outside, LegendPosition = LegendPosition.BottomCenter, LegendOrientation = LegendOrientation.Horizontal, LegendBorderThickness = 0 };
            var plotModel = new PlotModel { Title = "BarSeries" };
            plotModel.Legends.Add(legend1);
            var barSeries = new BarSeries
            {
                Title = "Series 1",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1
            };

            barSeries.Items.Add(new BarItem { Value = 25 });
            barSeries.Items.Add(new BarItem { Value = 137 });
            barSeries.Items.Add(new BarItem { Value = 18 });
            barSeries.Items.Add(new BarItem { Value = 40 });

            var barSeries2 = new BarSeries
            {
                Title = "Series 2",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1
            };
            barSeries2.Items.Add(new BarItem { Value = 12 });
            barSeries2.Items.Add(new BarItem { Value = 14 });
            barSeries2.Items.Add(new BarItem { Value = 120 });
            barSeries2.Items.Add(new BarItem { Value = 26 });

            var categoryAxis1 = new CategoryAxis { Position = AxisPosition.Left };
            categoryAxis1.Labels.Add("Category A");
            categoryAxis1.Labels.Add("Category B");
            categoryAxis1.Labels.Add("Category C");
            categoryAxis1.Labels.Add("Category D");

            var valueAxis1 = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                MinimumPadding = 0,
                MaximumPadding = 0.06,
                AbsoluteMinimum = 0
            };

            plotModel.Series.Add(barSeries);
            plotModel.Series.Add(barSeries2);
            plotModel.Axes.Add(categoryAxis1);

            graphMonthly.Model = plotModel;
        }
        /// <summary>
        /// Redraws the per-record chart and refreshes the four record counts; the counts are
        /// written even when the chart builder returns early because it found no dates.
        /// </summary>
        void CreatePlot()
        {
            // IsChecked is bool?, so both null and false choose the weekly view.
            if (optMonthly.IsChecked == true) CreatePlot_Monthly();
            else CreatePlot_Weekly();
            
            // Totals cover all records rather than buckets: latest unstressed, latest stressed,
            // superseded stressed with a positive Date_Stress.ToInt(), and distinct Name_sPDFID
            // among latest records. A superseded unstressed record falls in none of these totals.
            txtInProgressStressISOs.Text = string.Format("{0} ea", sPDFs.Where(r => r.IsLatest && !r.IsStressed).Count());
            txtLatestStressedISOs.Text = string.Format("{0} ea", sPDFs.Where(r => r.IsLatest && r.IsStressed).Count());
            txtSupersededStressedISOs.Text = string.Format("{0} ea", sPDFs.Where(r => !r.IsLatest && r.IsStressed && r.Date_Stress.ToInt() > 0).Count());
            txtDistinctISOs.Text = string.Format("{0} ea", sPDFs.Where(r => r.IsLatest).Select(r => r.Name_sPDFID).Distinct().Count());

            var test = sPDFs.Where(r => r.IsStressed && (r.Date_Stress.ToInt() == 0)).ToList();

        }
        /// <summary>
        /// Same pattern as CreatePlot over SFILE_TBLs rows, writing to graphMonthly_System and the
        /// system text boxes.
        /// </summary>
        void CreatePlot_System()
        {
            if (optMonthly.IsChecked == true) CreatePlot_Monthly_System();
            else CreatePlot_Weekly_System();
            // Three system totals count distinct SFILE_NAMEID values, while the superseded total
            // counts distinct SFILE_NAME, so A and A_SS rows are tallied by the field each line
            // selects.
            txtLatestStressedSystems.Text = string.Format("{0} ea", SFILE_TBLs.Where(r => r.IsLatest && r.IsStressed).Select(r => r.SFILE_NAMEID).Distinct().Count());
            txtInProgressStressSystems.Text = string.Format("{0} ea", SFILE_TBLs.Where(r => r.IsLatest && !r.IsStressed).Select(r => r.SFILE_NAMEID).Distinct().Count());
            txtSupersededStressedSystems.Text = string.Format("{0} ea", SFILE_TBLs.Where(r => !r.IsLatest && r.IsStressed && r.Date_Stress.ToInt() > 0).Select(r => r.SFILE_NAME).Distinct().Count());
            txtDistinctSystems.Text = string.Format("{0} ea", SFILE_TBLs.Where(r => r.IsLatest).Select(r => r.SFILE_NAMEID).Distinct().Count());
        }
        /// <summary>
        /// Weekly per-record chart: buckets by EndOfWeek(Friday), fills missing weeks, counts per
        /// week and draws bars plus running-total lines into graphMonthly.
        /// </summary>
        void CreatePlot_Weekly()
        {

            CultureInfo ci = CultureInfo.CurrentCulture;

            List<progressItem> progressItems = new List<progressItem>();
            List<DateTime> DesignEndOfWeekDates = new List<DateTime>();
            // Keys are the EndOfWeek(Friday) of every design date plus of each stress date whose
            // ToInt() is positive, deduplicated and sorted, so First() and Last() are the earliest
            // and latest keys.
            DesignEndOfWeekDates = sPDFs.Select(r => r.Date_Design.EndOfWeek(DayOfWeek.Friday)).Union(sPDFs.Where(r => r.Date_Stress.ToInt() > 0).Select(r => r.Date_Stress.EndOfWeek(DayOfWeek.Friday))).Distinct().OrderBy(r => r).ToList();
            // No records means no keys; returning here leaves graphMonthly's current model in
            // place.
            if (DesignEndOfWeekDates.Count == 0) return;
            double Dliff = (DesignEndOfWeekDates.Last() - DesignEndOfWeekDates.First()).TotalDays;
            // Adds each missing date at 7-day steps from the first key so quiet weeks still get a
            // zero bar; e.g. keys F and F+21 give Dliff 21, i runs 1 and 2, adding F+7 and F+14 if
            // absent.
            for (var i = 1; i < Dliff / 7; i++)
            {
                if (!DesignEndOfWeekDates.Contains(DesignEndOfWeekDates.First().AddDays(7 * i))) {
                    DesignEndOfWeekDates.Add(DesignEndOfWeekDates.First().AddDays(7 * i));
                }
            }

            int Designed;
            int Stressed;

            int Designed_Sum = 0;
            int Stressed_Sum = 0;
            // Gap dates were appended at the end of the list, so it is sorted again to walk the
            // weeks in time order.
            foreach (DateTime r1 in DesignEndOfWeekDates.OrderBy(r => r))
            {
                // Each record is matched by its own week key, so one record can add to Designed in
                // one week and to Stressed in a later one.
                Designed = sPDFs.Where(r => r.Date_Design.EndOfWeek(DayOfWeek.Friday) == r1).Count();
                Stressed = sPDFs.Where(r => r.Date_Stress.EndOfWeek(DayOfWeek.Friday) == r1).Count();
                // Running totals; buckets with 3 then 2 designs give Designed_Sum 3 then 5.
                Designed_Sum += Designed;
                Stressed_Sum += Stressed;
                // One item per bucket with its label, counts and running totals; the label is the
                // key formatted yy-MM-dd after a fixed prefix.
                progressItems.Add(new progressItem()
                {
                     RefDateStr = "'~" + r1.ToString("yy-MM-dd"),
                    Designed = Designed,
                    Stressed = Stressed,
                    Designed_Sum = Designed_Sum,
                    Stressed_Sum = Stressed_Sum
                });
            }

            var legend1 = new Legend { LegendPlacement = LegendPlacement.Outside, LegendPosition = LegendPosition.RightTop, LegendOrientation = LegendOrientation.Vertical};
            var plotModel = new PlotModel { Title = "Weekly Progress for Stress Analysis" };
            plotModel.Legends.Add(legend1);

            // Labels come from progressItems in list order, so item k sits at category position k;
            // Key "Week" lets series bind to this axis by name.
            plotModel.Axes.Add(new CategoryAxis
            {
                ItemsSource = progressItems,
                LabelField = "RefDateStr",
                Position = AxisPosition.Bottom,
                Key = "Week"
            });

            // Left axis "Value" holds the per-week bars and right axis "Sum" the running totals;
            // both start at zero with no lower padding.
            plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Left, MinimumPadding = 0, AbsoluteMinimum = 0, Key = "Value" });
            plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Right, MinimumPadding = 0, AbsoluteMinimum = 0, Key = "Sum" });

            // Bars read Designed from each item and are tied by key to the week axis and the left
            // value axis.
            plotModel.Series.Add(new BarSeries
            {
                Title = "Requested",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1,
                ItemsSource = progressItems,
                ValueField = "Designed",
                YAxisKey = "Week",
                XAxisKey = "Value"
            });

            plotModel.Series.Add(new BarSeries
            {
                Title = "Stressed",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1,
                ItemsSource = progressItems,
                ValueField = "Stressed",
                YAxisKey = "Week",
                XAxisKey = "Value"
            });

            // Line series have no ItemsSource; their points are added by hand below on the week
            // axis and the right Sum axis.
            var SUM1 = new LineSeries
            {
                Title = "Sum of Requested",
                YAxisKey = "Sum",
                MarkerType = MarkerType.Square,
                XAxisKey = "Week",
            };

            var SUM2 = new LineSeries
            {
                Title = "Sum of Stressed",
                YAxisKey = "Sum",
                MarkerType = MarkerType.Square,
                XAxisKey = "Week"
            };

            // Starting at -1 makes the first point x = 0, so point k lands on category k and lines
            // up with that week's bars.
            int i1 = -1;
            foreach (var r in progressItems) {
                i1++;
                SUM1.Points.Add(new DataPoint(i1, r.Designed_Sum));
                SUM2.Points.Add(new DataPoint(i1, r.Stressed_Sum));
            }
            plotModel.Series.Add(SUM1);
            plotModel.Series.Add(SUM2);




            // The new model replaces the previous one, so switching views rebuilds the chart from
            // scratch.
            graphMonthly.Model = plotModel;
        }
        /// <summary>
        /// Weekly chart per stress-file row: same steps as CreatePlot_Weekly over SFILE_TBLs, so
        /// each row counts once at the week of its earliest design date and once at the week of its
        /// latest stress date, drawn into graphMonthly_System.
        /// </summary>
        void CreatePlot_Weekly_System()
        {
            CultureInfo ci = CultureInfo.CurrentCulture;

            List<progressItem> progressItems = new List<progressItem>();
            List<DateTime> DesignEndOfWeekDates = new List<DateTime>();
            // Keys come from every row's design week plus the stress week of rows whose
            // Date_Stress.ToInt() is positive, sorted and deduplicated.
            DesignEndOfWeekDates = SFILE_TBLs.Select(r => r.Date_Design.EndOfWeek(DayOfWeek.Friday)).Union(SFILE_TBLs.Where(r => r.Date_Stress.ToInt() > 0).Select(r => r.Date_Stress.EndOfWeek(DayOfWeek.Friday))).Distinct().OrderBy(r => r).ToList();
            // With no rows nothing is drawn and graphMonthly_System keeps its model.
            if (DesignEndOfWeekDates.Count == 0) return;
            double Dliff = (DesignEndOfWeekDates.Last() - DesignEndOfWeekDates.First()).TotalDays;
            // Gap fill at 7-day steps from the first key, up to but not including the span's end.
            for (var i = 1; i < Dliff / 7; i++)
            {
                if (!DesignEndOfWeekDates.Contains(DesignEndOfWeekDates.First().AddDays(7 * i)))
                {
                    DesignEndOfWeekDates.Add(DesignEndOfWeekDates.First().AddDays(7 * i));
                }
            }

            int Designed;
            int Stressed;

            int Designed_Sum = 0;
            int Stressed_Sum = 0;
            // Re-sorted because gap weeks sit after the original keys.
            foreach (DateTime r1 in DesignEndOfWeekDates.OrderBy(r => r))
            {
                // Rows are counted against their own design and stress week keys, so a "_NEW" row
                // adds only to design counts unless its Date_Stress matches a bucket.
                Designed = SFILE_TBLs.Where(r => r.Date_Design.EndOfWeek(DayOfWeek.Friday) == r1).Count();
                Stressed = SFILE_TBLs.Where(r => r.Date_Stress.EndOfWeek(DayOfWeek.Friday) == r1).Count();
                Designed_Sum += Designed;
                Stressed_Sum += Stressed;
                progressItems.Add(new progressItem()
                {
                    RefDateStr = "'~" + r1.ToString("yy-MM-dd"),
                    Designed = Designed,
                    Stressed = Stressed,
                    Designed_Sum = Designed_Sum,
                    Stressed_Sum = Stressed_Sum
                });
            }

            var legend1 = new Legend { LegendPlacement = LegendPlacement.Outside, LegendPosition = LegendPosition.RightTop, LegendOrientation = LegendOrientation.Vertical };
            var plotModel = new PlotModel { Title = "Weekly Progress for Stress Analysis per Systems" };
            plotModel.Legends.Add(legend1);

            // The category axis and the two bar series share progressItems, so bar k and label k
            // come from the same bucket.
            plotModel.Axes.Add(new CategoryAxis
            {
                ItemsSource = progressItems,
                LabelField = "RefDateStr",
                Position = AxisPosition.Bottom,
                Key = "Week"
            });

            plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Left, MinimumPadding = 0, AbsoluteMinimum = 0, Key = "Value" });
            plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Right, MinimumPadding = 0, AbsoluteMinimum = 0, Key = "Sum" });

            plotModel.Series.Add(new BarSeries
            {
                Title = "Requested",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1,
                ItemsSource = progressItems,
                ValueField = "Designed",
                YAxisKey = "Week",
                XAxisKey = "Value"
            });

            plotModel.Series.Add(new BarSeries
            {
                Title = "Stressed",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1,
                ItemsSource = progressItems,
                ValueField = "Stressed",
                YAxisKey = "Week",
                XAxisKey = "Value"
            });

            var SUM1 = new LineSeries
            {
                Title = "Sum of Requested",
                YAxisKey = "Sum",
                MarkerType = MarkerType.Square,
                XAxisKey = "Week",
            };

            var SUM2 = new LineSeries
            {
                Title = "Sum of Stressed",
                YAxisKey = "Sum",
                MarkerType = MarkerType.Square,
                XAxisKey = "Week"
            };

            // Index-based x keeps the running-total points aligned with the category positions of
            // the bars.
            int i1 = -1;
            foreach (var r in progressItems)
            {
                i1++;
                SUM1.Points.Add(new DataPoint(i1, r.Designed_Sum));
                SUM2.Points.Add(new DataPoint(i1, r.Stressed_Sum));
            }
            plotModel.Series.Add(SUM1);
            plotModel.Series.Add(SUM2);




            // Replaces the system chart's model with the one just built.
            graphMonthly_System.Model = plotModel;
        }
        /// <summary>
        /// Monthly per-record chart: buckets by StartOfMonth, fills missing months, counts per
        /// month and draws into graphMonthly.
        /// </summary>
        void CreatePlot_Monthly()
        {

            List<progressItem> progressItems = new List<progressItem>();
            List<DateTime> DesignMothDates = new List<DateTime>();
            // Keys are the StartOfMonth of every design date plus of stress dates with a positive
            // ToInt(), deduplicated and sorted.
            DesignMothDates = sPDFs.Select(r => r.Date_Design.StartOfMonth()).Union(sPDFs.Where(r => r.Date_Stress.ToInt() > 0).Select(r => r.Date_Stress.StartOfMonth())).Distinct().OrderBy(r => r).ToList();
            // Nothing to chart without records; graphMonthly is left as it was.
            if (DesignMothDates.Count == 0) return;
            // Whole days between first and last key; the loop below estimates the month count by
            // dividing by 30.
            double Dliff = (DesignMothDates.Last() - DesignMothDates.First()).Days;
            // Adds each missing month start strictly before the last key; e.g. first key M and
            // last M+3 about 92 days apart give Dliff/30 ≈ 3.07, i runs 1 to 3, adding M+1 and M+2
            // if absent while M+3 is already a key. An 89-day span gives 2.97 and reaches M+2 as
            // well. On long spans the estimate can pass the last key, and the < check stops months
            // beyond it.
            for (var i = 1; i <= Dliff / 30; i++)
            {
                if (!DesignMothDates.Contains(DesignMothDates.First().AddMonths(i).StartOfMonth()) && DesignMothDates.First().AddMonths(i).StartOfMonth() < DesignMothDates.OrderByDescending(r => r).First())
                {
                    DesignMothDates.Add(DesignMothDates.First().AddMonths(i).StartOfMonth());
                }
            }

            int Designed;
            int Stressed;

            int Designed_Sum = 0;
            int Stressed_Sum = 0;
            // Appended gap months are out of order, so the list is sorted again here.
            foreach (DateTime r1 in DesignMothDates.OrderBy(r => r))
            {

                // Per-month counts match each record's own design and stress month, so design and
                // stress of one record can fall in different buckets.
                Designed = sPDFs.Where(r => r.Date_Design.StartOfMonth() == r1).Count();
                Stressed = sPDFs.Where(r => r.Date_Stress.StartOfMonth() == r1).Count();
                // Running totals feed the right-axis lines; they only ever grow from one month to
                // the next.
                Designed_Sum += Designed;
                Stressed_Sum += Stressed;


                // Label is the month key formatted yy-MM after a fixed prefix.
                progressItems.Add(new progressItem()
                {
                    RefDateStr = "'" + r1.ToString("yy-MM"),
                    Designed = Designed,
                    Stressed = Stressed,
                    Designed_Sum = Designed_Sum,
                    Stressed_Sum = Stressed_Sum
                });
            }
            var legend1 = new Legend { LegendPlacement = LegendPlacement.Outside, LegendPosition = LegendPosition.RightTop, LegendOrientation = LegendOrientation.Vertical };

            var plotModel = new PlotModel { Title = "Monthly Progress for Stress Analysis per ISOs" };
            plotModel.Legends.Add(legend1);

            // Key "Month" is what the bar series' YAxisKey and the line series' XAxisKey refer to.
            plotModel.Axes.Add(new CategoryAxis
            {
                ItemsSource = progressItems,
                LabelField = "RefDateStr",
                Position = AxisPosition.Bottom,
                Key = "Month"
            });

            plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Left, MinimumPadding = 0, AbsoluteMinimum = 0, Key = "Value" });
            plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Right, MinimumPadding = 0, AbsoluteMinimum = 0, Key = "Sum" });
            plotModel.Series.Add(new BarSeries
            {
                Title = "Requested",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1,
                ItemsSource = progressItems,
                ValueField = "Designed",
                YAxisKey = "Month",
                XAxisKey = "Value"
            });

            plotModel.Series.Add(new BarSeries
            {
                Title = "Stressed",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1,
                ItemsSource = progressItems,
                ValueField = "Stressed",
                YAxisKey = "Month",
                XAxisKey = "Value"
            });

            var SUM1 = new LineSeries
            {
                Title = "Sum of Requested",
                YAxisKey = "Sum",
                MarkerType = MarkerType.Square,
                XAxisKey = "Month",
            };

            var SUM2 = new LineSeries
            {
                Title = "Sum of Stressed",
                YAxisKey = "Sum",
                MarkerType = MarkerType.Square,
                XAxisKey = "Month"
            };

            // First point at x = 0 so each total sits on its month's category position.
            int i1 = -1;
            foreach (var r in progressItems)
            {
                i1++;
                SUM1.Points.Add(new DataPoint(i1, r.Designed_Sum));
                SUM2.Points.Add(new DataPoint(i1, r.Stressed_Sum));
            }
            plotModel.Series.Add(SUM1);
            plotModel.Series.Add(SUM2);


            // Overwrites the model set by the weekly builder or an earlier call.
            graphMonthly.Model = plotModel;


        }
        /// <summary>
        /// Monthly chart per stress-file row: same steps as CreatePlot_Monthly over SFILE_TBLs,
        /// drawn into graphMonthly_System.
        /// </summary>
        void CreatePlot_Monthly_System()
        {
            List<progressItem> progressItems = new List<progressItem>();
            List<DateTime> DesignMothDates = new List<DateTime>();
            // Design months of all rows plus stress months of rows with a positive
            // Date_Stress.ToInt(), deduplicated and sorted.
            DesignMothDates = SFILE_TBLs.Select(r => r.Date_Design.StartOfMonth()).Union(SFILE_TBLs.Where(r => r.Date_Stress.ToInt() > 0).Select(r => r.Date_Stress.StartOfMonth())).Distinct().OrderBy(r => r).ToList();
            // Empty SFILE_TBLs leaves the system chart untouched.
            if (DesignMothDates.Count == 0) return;
            double Dliff = (DesignMothDates.Last() - DesignMothDates.First()).Days;
            // Same 30-day month estimate and strict upper bound as the per-record monthly fill, so
            // no month at or past the last key is added.
            for (var i = 1; i <= Dliff / 30; i++)
            {
                if (!DesignMothDates.Contains(DesignMothDates.First().AddMonths(i).StartOfMonth()) && DesignMothDates.First().AddMonths(i).StartOfMonth() < DesignMothDates.OrderByDescending(r => r).First())
                {
                    DesignMothDates.Add(DesignMothDates.First().AddMonths(i).StartOfMonth());
                }
            }

            int Designed;
            int Stressed;

            int Designed_Sum = 0;
            int Stressed_Sum = 0;
            // Walk the months in time order after the gap months were appended.
            foreach (DateTime r1 in DesignMothDates.OrderBy(r => r))
            {

                // A row with _SS or _NEW appended counts like any other row, so one stress file
                // can add to several buckets.
                Designed = SFILE_TBLs.Where(r => r.Date_Design.StartOfMonth() == r1).Count();
                Stressed = SFILE_TBLs.Where(r => r.Date_Stress.StartOfMonth() == r1).Count();
                Designed_Sum += Designed;
                Stressed_Sum += Stressed;


                progressItems.Add(new progressItem()
                {
                    RefDateStr = "'" + r1.ToString("yy-MM"),
                    Designed = Designed,
                    Stressed = Stressed,
                    Designed_Sum = Designed_Sum,
                    Stressed_Sum = Stressed_Sum
                });
            }
            var legend1 = new Legend { LegendPlacement = LegendPlacement.Outside, LegendPosition = LegendPosition.RightTop, LegendOrientation = LegendOrientation.Vertical };

            var plotModel = new PlotModel { Title = "Monthly Progress for Stress Analysis per Systems" };
            plotModel.Legends.Add(legend1);

            plotModel.Axes.Add(new CategoryAxis
            {
                ItemsSource = progressItems,
                LabelField = "RefDateStr",
                Position = AxisPosition.Bottom,
                Key = "Month"
            });

            plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Left, MinimumPadding = 0, AbsoluteMinimum = 0, Key = "Value" });
            plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Right, MinimumPadding = 0, AbsoluteMinimum = 0, Key = "Sum" });
            plotModel.Series.Add(new BarSeries
            {
                Title = "Requested",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1,
                ItemsSource = progressItems,
                ValueField = "Designed",
                YAxisKey = "Month",
                XAxisKey = "Value"
            });

            plotModel.Series.Add(new BarSeries
            {
                Title = "Stressed",
                StrokeColor = OxyColors.Black,
                StrokeThickness = 1,
                ItemsSource = progressItems,
                ValueField = "Stressed",
                YAxisKey = "Month",
                XAxisKey = "Value"
            });

            var SUM1 = new LineSeries
            {
                Title = "Sum of Requested",
                YAxisKey = "Sum",
                MarkerType = MarkerType.Square,
                XAxisKey = "Month",
            };

            var SUM2 = new LineSeries
            {
                Title = "Sum of Stressed",
                YAxisKey = "Sum",
                MarkerType = MarkerType.Square,
                XAxisKey = "Month"
            };

            int i1 = -1;
            foreach (var r in progressItems)
            {
                i1++;
                SUM1.Points.Add(new DataPoint(i1, r.Designed_Sum));
                SUM2.Points.Add(new DataPoint(i1, r.Stressed_Sum));
            }
            plotModel.Series.Add(SUM1);
            plotModel.Series.Add(SUM2);


            // The system chart gets the model built above, replacing its previous one.
            graphMonthly_System.Model = plotModel;


        }
        /// <summary>
        /// Rebuilds both charts and all eight counts from the stored data with optMonthly's current
        /// state.
        /// </summary>
        void optMonthly_Click(object sender, RoutedEventArgs e)
        {
            CreatePlot();
            CreatePlot_System();
        }
        /// <summary>
        /// Rebuilds only the system chart and its counts; the weekly or monthly choice still comes
        /// from optMonthly.IsChecked.
        /// </summary>
        void optMonthly_System_Click(object sender, RoutedEventArgs e)
        {
            CreatePlot_System();
        }
    }

}
