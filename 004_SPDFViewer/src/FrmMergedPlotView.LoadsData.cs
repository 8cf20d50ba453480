/*
 * Fills the support-loads panel of the merged plot window from the support rows currently marked
 * as selected. Only the first selected row supplies the node and the load table shown in the grid.
 * All selected reports together decide the number format, the unit text in the headers and which
 * force columns appear. The grid's columns are cleared and rebuilt on every call. With no
 * selection the panel is collapsed and the grid is left as it was.
 */
namespace SPDFViewer {
    using System.Collections.Generic;
    using System.Windows;
    using RalleTro;
    using RalleTro.Tools;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Data;

    public partial class FrmMergedPlotView : Window {
        private void Show_Loads_Data() {
            var selectedSUPP_3Ms = SUPP_3DMs.Where(r => r.IsSelected).ToList();
            // The distinct reports behind the selection; later they only drive formatting and
            // layout, not which rows are listed.
            var selectedSPDFs = selectedSUPP_3Ms.Select(r => r.sPDF as SPDF).Distinct().ToList();
            var s = selectedSUPP_3Ms.FirstOrDefault();
            // With nothing selected the group box is hidden and the method returns before touching
            // the grid, so its old columns and rows stay in place.
            if (s == null) {
                this.grpSupports.Visibility = Visibility.Collapsed;
                return;
            }
            grpSupports.Visibility = Visibility.Visible;
            List<string> TYPEs = (s.sPDF as SPDF).sReport.LOADS_TBLs.Where(r => r.NODE == s.NODE).Select(r => r.TYPE).ToList();
            var type = (s.sPDF as SPDF).sReport.LOADS_TBLs.Where(r => r.NODE == s.NODE).FirstOrDefault();
            // The type shown comes from the first load row of the node; when the node has no load
            // rows the header falls back to "ANC".
            txtSupport.Text = "Support Data (Node: " + s.NODE_S + "; Type: " + (type != null ? type.TYPE : "ANC" ) + ")";

            this.grdLoads.CanUserAddRows = false;
            this.grdLoads.CanUserDeleteRows = false;
            List<LOADS_TBL> lOADS_TBLs_ = (s.sPDF as SPDF).sReport.LOADS_TBLs.Where(r => r.NODE == s.NODE).ToList();
            // Rows whose CASE is "N/A" are dropped and the rest ordered by SORT; the grid receives
            // the deferred query itself, not a materialised list.
            grdLoads.ItemsSource = lOADS_TBLs_.Where(r => r.CASE != "N/A").OrderBy(r => r.SORT);
            DataGridTextColumn c0;
            string th = "";
            // Columns are built in code, so clearing first keeps repeated calls from stacking
            // duplicate columns.
            grdLoads.Columns.Clear();

            string ds = "0";
            // One decimal place is used for all columns as soon as any selected report uses kN;
            // for example, one kN report plus one report in another unit gives "0.0" everywhere.
            if (selectedSPDFs.Where(r => r.sReport.FUNITS2 == "kN").Count() > 0) ds = "0.0";

            // When all selected reports share one force unit it goes into the headers; otherwise
            // the headers carry no unit, the columns bind the underscore properties and no number
            // format is applied.
            if (selectedSPDFs.Select(r => r.sReport.FUNITS2).Distinct().Count() == 1) {
                th = selectedSPDFs[0].sReport.FUNITS2;
            }
            else {
                th = "Various";
            }

            int gr = 2;
            // Any selected report with DisplayOpt 1 or 11 switches the layout to Fx/Fy/Fz;
            // otherwise gr stays 2 and the default branch runs.
            if (selectedSPDFs.Where(r => r.sReport.DisplayOpt == 1 || r.sReport.DisplayOpt == 11).Count() > 0) gr = 1;

            switch (gr) {
                case 1:
                case 11:
                    // The carriage return puts the unit on a second header line, e.g. "Fx" over
                    // "[kN]".
                    c0 = new DataGridTextColumn { Header = "Fx" + (th != "Various" ? "\r[" + th + "]" : "") };
                    if (th != "Various") {
                        c0.Binding = new Binding("FX");
                        c0.Binding.StringFormat = ds;
                    }
                    else c0.Binding = new Binding("FX_");
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(c0, HorizontalAlignment.Right);
                    this.grdLoads.Columns.Add(c0);
                    // Star width makes the three force columns share the spare width equally.
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                    c0 = new DataGridTextColumn { Header = "Fy" + (th != "Various" ? "\r[" + th + "]" : "") };
                    if (th != "Various") {
                        c0.Binding = new Binding("FY");
                        c0.Binding.StringFormat = ds;
                    }
                    else c0.Binding = new Binding("FY_");
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(c0, HorizontalAlignment.Right);
                    this.grdLoads.Columns.Add(c0);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                    c0 = new DataGridTextColumn { Header = "Fz" + (th != "Various" ? "\r[" + th + "]" : "") };
                    if (th != "Various") {
                        c0.Binding = new Binding("FZ");
                        c0.Binding.StringFormat = ds;
                    }
                    else c0.Binding = new Binding("FZ_");
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(c0, HorizontalAlignment.Right);
                    this.grdLoads.Columns.Add(c0);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    break;
                default:
                    // The vertical column binds FY, the same property as the Fy column of the
                    // other layout.
                    c0 = new DataGridTextColumn { Header = "F__vertical" + (th != "Various" ? "\r[" + th + "]" : "") };
                    if (th != "Various") {
                        c0.Binding = new Binding("FY");
                        c0.Binding.StringFormat = ds;
                    }
                    else c0.Binding = new Binding("FY_");
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(c0, HorizontalAlignment.Right);
                    this.grdLoads.Columns.Add(c0);
                    // In this layout the three force columns size to their content instead of
                    // sharing the width.
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

                    c0 = new DataGridTextColumn { Header = "F__north" + (th != "Various" ? "\r[" + th + "]" : "") };
                    if (th != "Various") {
                        c0.Binding = new Binding("FN");
                        c0.Binding.StringFormat = ds;
                    }

                    else c0.Binding = new Binding("FN_");
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(c0, HorizontalAlignment.Right);
                    this.grdLoads.Columns.Add(c0);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

                    c0 = new DataGridTextColumn { Header = "F__east" + (th != "Various" ? "\r[" + th + "]" : "")};
                    if (th != "Various") {
                        c0.Binding = new Binding("FE");
                        c0.Binding.StringFormat = ds;
                    }
                    else c0.Binding = new Binding("FE_");
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(c0, HorizontalAlignment.Right);
                    this.grdLoads.Columns.Add(c0);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                    break;
            }
            


            // Unlike the directional columns, |Fa| always binds FA_ABS and keeps the number
            // format, even when the units are mixed.
            c0 = new DataGridTextColumn { Header = "|Fa|" + (th != "Various" ? "\r[" + th + "]" : "") , Binding = new Binding("FA_ABS") };
            c0.Binding.StringFormat = ds;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(c0, HorizontalAlignment.Right);
            this.grdLoads.Columns.Add(c0);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            // |Fl| follows the same rule as |Fa|, binding FL_ABS with the shared format.
            c0 = new DataGridTextColumn { Header = "|Fl|" + (th != "Various" ? "\r[" + th + "]" : ""), Binding = new Binding("FL_ABS") };
            c0.Binding.StringFormat = ds;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(c0, HorizontalAlignment.Right);
            this.grdLoads.Columns.Add(c0);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            c0 = new DataGridTextColumn { Header = "Load Cases", Binding = new Binding("CASE") };
            this.grdLoads.Columns.Add(c0);
            // A star factor of 2 gives the load-case text twice the share of each single-star
            // column.
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);
        }
    }
}
