/*
 * Builds the 3D plot view of the loaded report and prepares its result tables. ShowPlot first
 * resets the two viewports and builds the model from sReport, the project line and pipe spec
 * tables and two configuration flags. It then adds each element in sReport.EL_3DMs to
 * SortViewPort, shows supports and the deformation state, and zooms MainViewPort. Next it
 * collapses the annotation groups and rebuilds the columns of the displacement, per-case and
 * coordinate grids. GetHitResult hit-tests MainViewPort at a point and returns the mesh element
 * found there, or null.
 */
using System.Windows.Controls;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;

using RalleTro.Tools;
using RalleTro.Extensions;
using RalleTro;
using System.Windows.Data;

namespace S_Report
{
    /// <summary>
    /// FrmSReportPlotView.xaml 的互動邏輯
    /// </summary>
    public partial class FrmSReportPlotView : Window
    {
        /// <summary>
        /// Needs sReport and frmSReport to be set before it is called. The null-conditional on
        /// prjSpecDB_SReport passes null spec tables when no spec database is loaded, but
        /// config_SReport is read without a null check.
        /// </summary>
        public void ShowPlot()
        {
            // When no reports are attached, both the document column and the splitter column are
            // set to zero pixels, so the data groups and the model take the whole width. The widths are never
            // restored here, so a later report has to reset them elsewhere.
            if (sPDFs.Count == 0)
            {
                //隱藏左側pdf報告書(設計者未自訂PDF存放位置)
                grdDivide1.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
                grdDivide1.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
            }

            // The reset happens before the model is created and its visuals are added, so it runs
            // on the viewports as they stand before this plot's elements arrive.
            PlotTools.ViewPortReset(MainViewPort, SortViewPort);

            //創建模型，並加至VIEWPORT之容器內
            PlotTools.Create_Elements3D_sReport(sReport, null, true, sReport.REF_FILES_TBLs, null,
                frmSReport.prjSpecDB_SReport?.S_LINE_SPEC_TBLs, frmSReport.prjSpecDB_SReport?.S_PIPE_SPEC_TBLs,
                false, frmSReport.config_SReport.CHKAREAUSED.ToBool(),
                frmSReport.config_SReport.CHKPIPESPECUSED.ToBool());


            // Each element takes the current ViewOptions.Transparency before its V3D visual is
            // placed in SortViewPort, not MainViewPort. An empty EL_3DMs adds nothing, and the
            // rest of the method still runs.
            foreach (EL_PRITERO myel3D in sReport.EL_3DMs)
            {
                myel3D.Transparency = ViewOptions.Transparency;
                SortViewPort.Children.Add(myel3D.V3D);
            }
            // Supports and then the deformation display (the checkbox handler is called directly
            // with null sender and arguments) are set up before the zoom, so everything drawn so
            // far is in place when the view is framed.
            Show_Supports();

            //顯示變形結果
            chkViewSDisplay_Click(null, null);

            PlotTools.ZoomAll_sReport(sReport, 1, MainViewPort);

            // IsChecked is a nullable bool, so an indeterminate (null) checkbox counts as
            // unchecked and no coordinate plot is drawn.
            if (chkViewCoord.IsChecked == true) Show_Coordinates_Plot();

            //預設不顯示圖形視窗
            grpSupports.Visibility = Visibility.Collapsed;
            // Every call collapses all six groups, whatever state they were left in by an earlier
            // plot.
            grpRigidSupportAnnotations.Visibility = Visibility.Collapsed;
            grpSpringSupportAnnotations.Visibility = Visibility.Collapsed;
            grpDisplacements.Visibility = Visibility.Collapsed;
            grpDisplacementsEachCase.Visibility = Visibility.Collapsed;
            grpCoordinates.Visibility = Visibility.Collapsed;

            // Coordinates get two decimals only when the report unit is inch; every other unit shows
            // whole numbers. For example, 1234.567 displays as "1234.57" in inch and as "1235"
            // otherwise.
            string textFormat = "0";
            // The constant pattern here behaves like an equality test against Unit_Ls.inch.
            if (sReport.COOR_UNIT_L is Unit_Ls.inch)
                textFormat = "0.00";

            //位移(SUS)
            grdDisplacements.Columns.Clear();
            // One variable is reused for every column, but each assignment creates a new column
            // object, so columns already added to a grid are not changed.
            DataGridTextColumn dataGridTextColumn;

            // Node gets star weight 2 and each value column weight 1. With axial and lateral
            // hidden, the visible weights total 6, so Node takes one third of the width. With them
            // shown, the total is 8 and Node takes a quarter.
            dataGridTextColumn = new DataGridTextColumn() { Header = "Node", Binding = new Binding("NODE_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            // Columns[Count - 1] is the column just added, so the width lands on that column.
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);

            // Each value header is the label, a carriage return, then the unit from
            // sReport.DISUNITS in brackets. This column binds the sustained value DY_SUS_S, while
            // the next ones bind the *_MAX_S fields.
            dataGridTextColumn = new DataGridTextColumn() { Header = $"Dy__sus\r[{sReport.DISUNITS}]", Binding = new Binding("DY_SUS_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = $"Dx\r[{sReport.DISUNITS}]", Binding = new Binding("DX_MAX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = $"Dy\r[{sReport.DISUNITS}]", Binding = new Binding("DY_MAX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = $"Dz\r[{sReport.DISUNITS}]", Binding = new Binding("DZ_MAX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = $"|Da|\r[{sReport.DISUNITS}]", Binding = new Binding("DA_MAX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            // The checkbox is read only here, when the columns are built. When unchecked, the
            // column is collapsed and keeps its default width rather than a star width.
            if (chkShowAxialnLateral.IsChecked == true)
            {
                grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Visibility = Visibility.Visible;
                grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
            else
            {
                grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Visibility = Visibility.Collapsed;
            }

            // Follows the same visibility and width rule as the |Da| column above.
            dataGridTextColumn = new DataGridTextColumn() { Header = $"|Dl|\r[{sReport.DISUNITS}]", Binding = new Binding("DL_MAX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacements.Columns.Add(dataGridTextColumn);
            if (chkShowAxialnLateral.IsChecked == true)
            {
                grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Visibility = Visibility.Visible;
                grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
            else
            {
                grdDisplacements.Columns[grdDisplacements.Columns.Count - 1].Visibility = Visibility.Collapsed;
            }

            //各種載重因子(SUS)
            grdDisplacementsEachCase.Columns.Clear();

            // The per-case grid has Node at weight 2 and three value columns at weight 1. That
            // totals 5, so Node takes 40 percent of the width.
            dataGridTextColumn = new DataGridTextColumn() { Header = "Node", Binding = new Binding("NODE_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacementsEachCase.Columns.Add(dataGridTextColumn);
            grdDisplacementsEachCase.Columns[grdDisplacementsEachCase.Columns.Count - 1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);

            // Binds the per-case fields DX_S, DY_S and DZ_S instead of the maximum fields used in
            // the displacement grid.
            dataGridTextColumn = new DataGridTextColumn() { Header = $"Dx\r[{sReport.DISUNITS}]", Binding = new Binding("DX_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacementsEachCase.Columns.Add(dataGridTextColumn);
            grdDisplacementsEachCase.Columns[grdDisplacementsEachCase.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = $"Dy\r[{sReport.DISUNITS}]", Binding = new Binding("DY_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacementsEachCase.Columns.Add(dataGridTextColumn);
            grdDisplacementsEachCase.Columns[grdDisplacementsEachCase.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = $"Dz\r[{sReport.DISUNITS}]", Binding = new Binding("DZ_S") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdDisplacementsEachCase.Columns.Add(dataGridTextColumn);
            grdDisplacementsEachCase.Columns[grdDisplacementsEachCase.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            //座標
            grdCoordinates.Columns.Clear();

            // Node binds NODE_P here rather than NODE_S, and it gets weight 1 like the three
            // coordinate columns, so each of the four takes a quarter of the width. Node has no
            // string format.
            dataGridTextColumn = new DataGridTextColumn() { Header = "Node", Binding = new Binding("NODE_P") };
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = "East", Binding = new Binding("COOR_EAST") };
            // StringFormat is set on the binding before the column joins the grid, so East, North
            // and Elevation all share the unit-based format picked above.
            dataGridTextColumn.Binding.StringFormat = textFormat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = "North", Binding = new Binding("COOR_NORTH") };
            dataGridTextColumn.Binding.StringFormat = textFormat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGridTextColumn = new DataGridTextColumn() { Header = "Elevation", Binding = new Binding("COOR_EL") };
            dataGridTextColumn.Binding.StringFormat = textFormat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, HorizontalAlignment.Right);
            grdCoordinates.Columns.Add(dataGridTextColumn);
            grdCoordinates.Columns[grdCoordinates.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
        }//ShowPlot



        /// <summary>
        /// The location is taken relative to MainViewPort, and VisualTreeHelper.HitTest returns the
        /// topmost visual there. Only a MeshElement3D is returned.
        /// </summary>
        private MeshElement3D GetHitResult(Point location)
        {
            HitTestResult hitResult = VisualTreeHelper.HitTest(MainViewPort, location);
            if (hitResult != null)
            {
                if (hitResult.VisualHit is MeshElement3D)
                {
                    MeshElement3D visual3D = (MeshElement3D)hitResult.VisualHit;
                    return visual3D;
                }
            }
            // Null covers both cases: nothing under the point, or a hit on a visual that is not a
            // MeshElement3D.
            return null;
        }//GetHitResult 

    }//class FrmSReportPlotView
}
