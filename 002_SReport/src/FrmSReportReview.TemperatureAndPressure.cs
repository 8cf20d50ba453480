/*
 * Drives the temperature and pressure review panels of the report window. Each of the two updates
 * rebuilds a row of radio buttons for the available load cases and colours the rows of the
 * selected case by descending value. It then pushes those colours and the rows' visibility onto
 * the matching 3D pipe elements. Elements are matched by reading each element record's per-case
 * field through reflection and comparing it exactly with the row value. Support models are then
 * shown only at nodes touched by a visible element or its bend. The pressure side also rebuilds a
 * per-line grid whose extra project-pressure columns depend on the first letter of the selected
 * case.
 */
using RalleTro.Tools;
using HelixToolkit.Wpf;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using RalleTro.Extensions;

namespace S_Report {
  public partial class FrmSReportReview : Window {
    public void UpdateTempList(bool isExcludeRefModel) {
      if (sReport == null) return;

      // The buttons are recreated on every call, so the panel is cleared first to avoid
      // duplicates; the checked one is whichever equals tEMP_CASE.
      wPanelTemp.Children.Clear();

      RadioButton rdoTEMP;
      foreach (string item in rEVIEW_TEMP_TBLs.OrderBy(r => r.CASE).Select(r => r.CASE).Distinct()) {
        rdoTEMP = new RadioButton();
        rdoTEMP.Content = item;
        if (tEMP_CASE == rdoTEMP.Content.ToString()) rdoTEMP.IsChecked = true;
        rdoTEMP.Margin = new Thickness(0.0, 0.0, 10.0, 0.0);
        rdoTEMP.Click += optTemp_Click;
        wPanelTemp.Children.Add(rdoTEMP);
      }

      // This passes the isExcludeRefModel argument, so the per-line list follows the same filter
      // as the coloured view.
      UpdateTempListPerLineNo(isExcludeRefModel);

      var grp = rEVIEW_TEMP_TBLs.Where(r => r.CASE == tEMP_CASE).ToList();
      var count = -1;
      // Colours go by rank, highest temperature first. With a 5-colour palette and 8 rows, ranks 0
      // to 3 get colours 0 to 3, ranks 4 to 6 share colour 3 (the second-to-last), and rank 7, the
      // lowest, gets colour 4. A single row counts as the lowest and gets the last colour.
      foreach (var temp in grp.OrderByDescending(r => r.TEMP)) {
        count++;
        if (count == grp.Count - 1) temp.RColor = EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
        else if (count > EL_PRITERO.RColors.Count - 2) temp.RColor = EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 2];
        else temp.RColor = EL_PRITERO.RColors[count];
      }

      foreach (var r1 in rEVIEW_TEMP_TBLs.Where(r => r.CASE == tEMP_CASE)) {
        var cII_ELs = _sReport.CII_EL_TBLs;
        if (isExcludeRefModel) cII_ELs = _sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).ToList();
        // For a case C the field EL_C is read by reflection; it must exist and hold a double, or
        // the lookup or the unboxing throws. Only values exactly equal to the row's TEMP match.
        var EL_IDs = cII_ELs.Where(r => (double)r.GetType().GetField("EL_" + tEMP_CASE).GetValue(r) == r1.TEMP).Select(r => r.EL_ID).ToList();
        foreach (EL_PRITERO r2 in sReport.EL_3DMs.Where(r => EL_IDs.Contains(r.EL_ID))) {
          r2.RColor = r1.RColor;
          r2.V3D.Visible = r1.IsVisible;
        }
      }
      // Every element takes its fill from RColor, so elements that matched no row keep whatever
      // colour they had before.
      foreach (EL_PRITERO r3 in sReport.EL_3DMs) {
        r3.V3D.Fill = r3.RColor;
      }

      // Must run after the visibility loop above, because it reads V3D.Visible.
      UpdateSupportVisibility();

      // Same case filter and descending order as the colour ranking.
      lstReviewTemperature.ItemsSource = rEVIEW_TEMP_TBLs.Where(r => r.CASE == tEMP_CASE).OrderByDescending(r => r.TEMP);
    }

    void UpdateSupportVisibility() {
      List<int> NODEs = new List<int>();
      // Collects the nodes at both ends of every visible element.
      NODEs.AddRange(sReport.EL_3DMs.Where(r => r.V3D.Visible == true).Select(r => r.EL_FROM));
      NODEs.AddRange(sReport.EL_3DMs.Where(r => r.V3D.Visible == true).Select(r => r.EL_TO));
      NODEs = NODEs.Distinct().ToList();

      // Bends are joined on BEND_ID. Only node numbers above zero count, and they are added after
      // Distinct, so NODEs may hold repeats, which Contains tolerates.
      var BEND_INFO = from r1 in sReport.EL_3DMs.Where(r => r.V3D.Visible == true && r.EL_TBL.EL_BENDAUX > 0).Select(r => r.EL_TBL.EL_BENDAUX)
                      join r2 in sReport.CII_BEND_TBLs on r1 equals r2.BEND_ID
                      select new { r2.BEND_NODE1, r2.BEND_NODE2, r2.BEND_NODE3 };

      foreach (var r in BEND_INFO) {
        if (r.BEND_NODE1 > 0) NODEs.Add(r.BEND_NODE1);
        if (r.BEND_NODE2 > 0) NODEs.Add(r.BEND_NODE2);
        if (r.BEND_NODE3 > 0) NODEs.Add(r.BEND_NODE3);
      }

      // Each support shows or hides all its 3D parts together, depending on whether its node is in
      // the set.
      foreach (var r in sReport.SUPP_3DMs) {
        if (NODEs.Contains(r.NODE)) {
          foreach (var r1 in r.V3Ds) {
            r1.Visible = true;
          }
        }
        else {
          foreach (var r1 in r.V3Ds) {
            r1.Visible = false;
          }
        }
      }
    }

    public void UpdatePresListPerLineNo(bool isExcludeRefModel) {
      var gridView = new GridView();
      lstReviewPressurePerLineNo.View = gridView;

      // The AREA column needs the plot view to exist and its area option to be on.
      if (frmSReportPlotView != null && frmSReportPlotView.frmSReport.config_SReport.CHKAREAUSED.ToBool())
        gridView.Columns.Add(new GridViewColumn { Header = "AREA", DisplayMemberBinding = new Binding("LINE_AREA") });
      gridView.Columns.Add(new GridViewColumn { Header = "LINE NO", DisplayMemberBinding = new Binding("LINE_NO") });

      // Cells are right-aligned TextBlocks built in code. The header is the case name, and the
      // values come from C2_PRESS of the rows built below.
      gridView.Columns.Add(new GridViewColumn { Header = pRES_CASE });
      gridView.Columns.Last().CellTemplate = new DataTemplate();
      FrameworkElementFactory stackPanelFactory = new FrameworkElementFactory(typeof(TextBlock));
      stackPanelFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
      stackPanelFactory.SetBinding(TextBlock.TextProperty, new Binding("C2_PRESS"));
      gridView.Columns.Last().CellTemplate.VisualTree = stackPanelFactory;

      // The project design and operating pressure columns appear only for cases starting with P,
      // and only if at least one element has a value other than "-".
      if (pRES_CASE.First().Equals('P') && sReport.EL_3DMs.Where(r => r.DGN_PRESS != "-").Count() > 0) {
        gridView.Columns.Add(new GridViewColumn { Header = "PRJ DGN P" });
        gridView.Columns.Last().CellTemplate = new DataTemplate();
        stackPanelFactory = new FrameworkElementFactory(typeof(TextBlock));
        stackPanelFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
        stackPanelFactory.SetValue(TextBlock.BackgroundProperty, Brushes.LightYellow);
        stackPanelFactory.SetBinding(TextBlock.TextProperty, new Binding("DGN_PRESS"));
        gridView.Columns.Last().CellTemplate.VisualTree = stackPanelFactory;
      }

      if (pRES_CASE.First().Equals('P') && sReport.EL_3DMs.Where(r => r.OPER_PRESS != "-").Count() > 0) {
        gridView.Columns.Add(new GridViewColumn { Header = "PRJ OPER P" });
        gridView.Columns.Last().CellTemplate = new DataTemplate();
        stackPanelFactory = new FrameworkElementFactory(typeof(TextBlock));
        stackPanelFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
        stackPanelFactory.SetValue(TextBlock.BackgroundProperty, Brushes.LightYellow);
        stackPanelFactory.SetBinding(TextBlock.TextProperty, new Binding("OPER_PRESS"));
        gridView.Columns.Last().CellTemplate.VisualTree = stackPanelFactory;
      }

      // Cases starting with H get the test pressure column instead.
      if (pRES_CASE.First().Equals('H') && sReport.EL_3DMs.Where(r => r.TEST_PRESS != "-").Count() > 0) {
        gridView.Columns.Add(new GridViewColumn { Header = "PRJ TEST P" });
        gridView.Columns.Last().CellTemplate = new DataTemplate();
        stackPanelFactory = new FrameworkElementFactory(typeof(TextBlock));
        stackPanelFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
        stackPanelFactory.SetValue(TextBlock.BackgroundProperty, Brushes.LightYellow);
        stackPanelFactory.SetBinding(TextBlock.TextProperty, new Binding("TEST_PRESS"));
        gridView.Columns.Last().CellTemplate.VisualTree = stackPanelFactory;
      }

      // When isExcludeRefModel is set, elements whose EL_TBL.EL_REF_FID is -1 drop out.
      var _sReport3DMs = sReport.EL_3DMs;
      if (isExcludeRefModel)
        _sReport3DMs = _sReport3DMs.Where(r => r.EL_TBL.EL_REF_FID != -1).ToList();

      // For P cases the shown pressure is read by reflection from the case name plus _STR (case P1
      // reads P1_STR); all other cases read HP_STR. Distinct on the anonymous rows collapses
      // elements whose six values all compare equal, leaving one row per distinct line and
      // pressure set.
      var result = _sReport3DMs
        .Select(r => new {
          r.LINE_AREA,
          r.LINE_NO,
          C2_PRESS = r.GetType().GetProperty(pRES_CASE.First().Equals('P') ? pRES_CASE + "_STR" : "HP_STR").GetValue(r),
          r.DGN_PRESS,
          r.OPER_PRESS,
          r.TEST_PRESS
        })
        .OrderBy(r => r.LINE_NO)
        .ThenBy(r => r.DGN_PRESS)
        .Distinct();
      lstReviewPressurePerLineNo.ItemsSource = result;
    }

    /// <summary>
    /// Mirrors UpdateTempList for pressures, keyed by pRES_CASE and the PRES values.
    /// </summary>
    public void UpdatePresList(bool isExcludeRefModel) {
      wPanelPres.Children.Clear();

      RadioButton rdoPRES;
      // Buttons are sorted by the last character of the case name. OrderBy is stable, so P2, HP1,
      // P1 comes out as HP1, P1, P2.
      foreach (string item in rEVIEW_PRES_TBLs.OrderBy(r => r.CASE.Last()).Select(r => r.CASE).Distinct()) {
        rdoPRES = new RadioButton();
        rdoPRES.Content = item;
        if (pRES_CASE == rdoPRES.Content.ToString()) rdoPRES.IsChecked = true;
        rdoPRES.Margin = new Thickness(0.0, 0.0, 10.0, 0.0);
        rdoPRES.Click += optPres_Click;
        wPanelPres.Children.Add(rdoPRES);
      }

      UpdatePresListPerLineNo(isExcludeRefModel);

      var grp = rEVIEW_PRES_TBLs.Where(r => r.CASE == pRES_CASE).ToList();
      var count = -1;
      foreach (var rp in grp.OrderByDescending(r => r.PRES)) {
        count++;
        // Uses the same rank-to-palette rule as the temperatures, by descending PRES.
        if (count == grp.Count - 1) rp.RColor = EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 1];
        else if (count > EL_PRITERO.RColors.Count - 2) rp.RColor = EL_PRITERO.RColors[EL_PRITERO.RColors.Count - 2];
        else rp.RColor = EL_PRITERO.RColors[count];
      }

      foreach (var r1 in rEVIEW_PRES_TBLs.Where(r => r.CASE == pRES_CASE)) {
        var cII_ELs = _sReport.CII_EL_TBLs;
        if (isExcludeRefModel) cII_ELs = _sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).ToList();
        // The field EL_ plus the case must hold a double equal to PRES exactly.
        var EL_IDs = cII_ELs.Where(r => (double)r.GetType().GetField("EL_" + pRES_CASE).GetValue(r) == r1.PRES).Select(r => r.EL_ID).ToList();
        foreach (EL_PRITERO r2 in sReport.EL_3DMs.Where(r => EL_IDs.Contains(r.EL_ID))) {
          r2.RColor = r1.RColor;
          r2.V3D.Visible = r1.IsVisible;
        }
      }
      foreach (EL_PRITERO r3 in sReport.EL_3DMs) {
        r3.V3D.Fill = r3.RColor;
      }

      // Runs after visibility is set, because supports follow the visible elements.
      UpdateSupportVisibility();

      lstReviewPressure.ItemsSource = rEVIEW_PRES_TBLs.Where(r => r.CASE == pRES_CASE).OrderByDescending(r => r.PRES);
    }
  }
}
