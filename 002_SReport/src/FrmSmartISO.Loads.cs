/*
 * Option controls store their choice in form fields and redraw the current sPDF through
 * ShowPlot(wsPDF). Show_Loads_Plot and Show_Displ_Plot work the same way: they remove the 3D
 * labels of the last drawing from both viewports, empty their lists (sLOADS_3Ds, dISPL_3Ds), then
 * rebuild the labels from sPDF.sReport and add them to SortViewPort. Removal must come before the
 * lists are cleared, because the lists are the only references to the old visuals.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace S_Report
{
    /// <summary>
    /// Support loads and displacements of the drawn sPDF, and the option boxes that redraw it.
    /// </summary>
    public partial class FrmSmartISO : Window
    {
        /// <summary>
        /// OptShowLoads uses the same codes as Show_Loads_Plot: 1 is the table, 2 is none, and 0 is
        /// labels at the nodes, which is also the value when neither of the other buttons is
        /// checked.
        /// </summary>
        private void optShowLoads_Click(object sender, RoutedEventArgs e)
        {
            if (optShowLoadsTable.IsChecked == true) OptShowLoads = 1;
            else if (optShowLoadsNone.IsChecked == true) OptShowLoads = 2;
            else OptShowLoads = 0;
            // The drawing shows the licensee's load table again when the table is chosen.
            grdSupportLoads.Visibility = Visibility.Collapsed;
            // Both grids are hidden here, so a switch to labels or none leaves no old table on
            // screen.
            grdSupportLoadsHTE.Visibility = Visibility.Collapsed;
            ShowPlot(wsPDF);
        }

        private void chkShowAllKeyDims_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so comparing with true turns an unset box into false; the two
            // handlers below do the same.
            IsShowAllDims = chkShowAllKeyDims.IsChecked == true;
            ShowPlot(wsPDF);
        }

        private void chkShow3DCADModel_Click(object sender, RoutedEventArgs e)
        {
            IsShow3DCADModel = chkShow3DCADModel.IsChecked == true;
            ShowPlot(wsPDF);
        }

        private void chkShowColumn_Click(object sender, RoutedEventArgs e)
        {
            IsShowColumn = chkShowColumn.IsChecked == true;
            ShowPlot(wsPDF);
        }

        /// <summary>
        /// Loads of the MAX case at the sPDF's supports: as labels at the nodes (0), as a table
        /// beside the drawing (1) or not at all (2).
        /// </summary>
        private void Show_Loads_Plot(SPDF sPDF, double heightforText, int optShowLoads)
        {
            // Each label and its leader line are removed from both viewports, so none stays drawn
            // in whichever one holds it.
            foreach (var r in sLOADS_3Ds)
            {
                MainViewPort.Children.Remove(r.T_V3D);
                SortViewPort.Children.Remove(r.T_V3D);
                if (r.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(r.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(r.T_V3D.LeaderLine);
                }
            }
            // The list is cleared only after its visuals have been removed; clearing it first
            // would leave the old labels drawn with nothing left to find them.
            sLOADS_3Ds.Clear();
            grdSupportLoads.Children.Clear();
            grdSupportLoadsHTE.Children.Clear();
            // The licensee's own load grid, the one ShowPlot makes visible for the table.
            var grdTable = MyLicense.Company == Companies.CYDENIX ? grdSupportLoadsHTE : grdSupportLoads;
            // The return comes after clearing, so a missing report or option 2 leaves the drawing
            // with no loads and no table.
            if (sPDF.sReport == null || optShowLoads == 2) return;

            // Only MAX-case rows that have a coordinate row are kept, because COOR_TBL is read
            // below without a null check; sorting by node orders both the table and the labels.
            var loads = sPDF.sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" && r.COOR_TBL != null).OrderBy(r => r.COOR_TBL.COOR_NODE).ToList();
            if (optShowLoads == 1)
            {
                // Columns bind by property name to the formatted FX3_ to FZ3_ values, and the
                // return skips building the node labels.
                DataGrid table = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, ItemsSource = loads };
                table.Columns.Add(new DataGridTextColumn { Header = "Node", Binding = new Binding("NODE") });
                table.Columns.Add(new DataGridTextColumn { Header = "Fx", Binding = new Binding("FX3_") });
                table.Columns.Add(new DataGridTextColumn { Header = "Fy", Binding = new Binding("FY3_") });
                table.Columns.Add(new DataGridTextColumn { Header = "Fz", Binding = new Binding("FZ3_") });
                grdTable.Children.Add(table);
                return;
            }

            foreach (var r1 in loads)
            {
                // Outside diameter from the nominal size: in inches for an inch model, else in mm.
                double nD = 0;
                // nD stays 0 when the string is not numeric. For example, "114.3" in an inch model
                // gives 114.3 / 25.4 = 4.5, which is then scaled by GPS like the coordinates.
                string sD = StringExtensions.ODfromNPS(r1.COOR_TBL.COOR_REF_PSIZEN.ToString());
                if (sD.IsNumeric())
                    nD = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? sD.ToDouble() / 25.4 : sD.ToDouble()) * EL_PRITERO.GPS;

                // Skewed supports show Fy with the axial and lateral loads; zero components are left out.
                var parts = new List<string>();
                if (r1.IsSkewed)
                {
                    // Fy is signed, so it is tested with Abs, while the axial and lateral
                    // magnitudes are left out when they are not above zero.
                    if (r1.FY3.Abs() > 0) parts.Add("Fy= " + r1.FY3_);
                    if (r1.FA_ABS3 > 0) parts.Add("|Fa|= " + r1.FA_ABS3_);
                    if (r1.FL_ABS3 > 0) parts.Add("|Fl|= " + r1.FL_ABS3_);
                }
                else
                {
                    if (r1.FX3.Abs() > 0) parts.Add("Fx= " + r1.FX3_);
                    if (r1.FY3.Abs() > 0) parts.Add("Fy= " + r1.FY3_);
                    if (r1.FZ3.Abs() > 0) parts.Add("Fz= " + r1.FZ3_);
                }

                // If FX3 = 0, FY3 = -120 and FZ3 = 35, the text becomes the Fy and Fz parts joined
                // by a comma with no space; if every part is zero, the text is empty. The
                // user-load flag is set only when LOADS_USER exists and IsUserLoads is set.
                SLOADS_3D sLOADS_3D = new SLOADS_3D(r1.COOR_TBL.COOR_NODE,
                    r1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, r1.COOR_TBL.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS, nD, r1.COOR_TBL.COOR_VH,
                    new Vector3D(0, 0, 0), string.Join(",", parts), heightforText, masterSReport, r1.LOADS_USER != null && r1.LOADS_USER.IsUserLoads);
                sLOADS_3Ds.Add(sLOADS_3D);
                // Labels go to SortViewPort only; the removal loop at the top of the next call
                // takes them out again.
                SortViewPort.Children.Add(sLOADS_3D.T_V3D);
                if (sLOADS_3D.T_V3D.LeaderLine != null) SortViewPort.Children.Add(sLOADS_3D.T_V3D.LeaderLine);
            }
        }

        /// <summary>
        /// Thermal displacements of the sPDF at its bends and supports above the show limits:
        /// axial/lateral along a skewed pipe, else the global X and Z, and the lift-off.
        /// </summary>
        private void Show_Displ_Plot(SPDF sPDF, double heightforText)
        {
            // Each displacement object holds both arrow visuals (V3Ds) and text labels (T_V3Ds),
            // and all of them are removed before the list is cleared.
            foreach (DISPL_3D d in dISPL_3Ds)
            {
                foreach (var v in d.V3Ds)
                {
                    MainViewPort.Children.Remove(v);
                    SortViewPort.Children.Remove(v);
                }
                foreach (var t in d.T_V3Ds)
                {
                    MainViewPort.Children.Remove(t);
                    SortViewPort.Children.Remove(t);
                    if (t.LeaderLine != null)
                    {
                        MainViewPort.Children.Remove(t.LeaderLine);
                        SortViewPort.Children.Remove(t.LeaderLine);
                    }
                }
            }
            dISPL_3Ds.Clear();
            SReport report = sPDF.sReport;
            if (report == null) return;

            // Values are rounded to whole numbers in mm ("mm." counts as mm) and to one decimal in
            // any other unit; for example, 0.347 becomes 0.3.
            int digits = report.DISUNITS.Replace("mm.", "mm").Trim() == "mm" ? 0 : 1;
            // Bend nodes are kept in their own list so that DISPL_3D can be told which nodes are
            // bends; Union merges them with the support nodes and drops duplicates.
            var bendNodes = report.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
            var nodes = bendNodes.Union(report.LOADS_TBLs.Select(r => r.NODE)).ToList();
            // Only rows with CNODE 0 at a bend or support node are drawn, and a node with no
            // coordinate row is skipped.
            foreach (var d in report.DISPLACEMENTS_TBLs.Where(r => r.CNODE == 0 && nodes.Contains(r.NODE)))
            {
                CII_COOR_TBL coor = report.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == d.NODE);
                if (coor == null) continue;
                // A skewed flat-turn elbow is treated with the global X and Z, not along the pipe.
                bool isAlongPipe = d.IsSkewed && !d.IsFlatTurnElbow;
                double dX = 0, dZ = 0, dY = 0;
                if (isAlongPipe)
                {
                    // DA_MAX and DL_MAX are compared without Abs, so they are treated as
                    // magnitudes; their signs are set after the show limits are checked.
                    if (d.DA_MAX >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement) dX = Math.Round(d.DA_MAX, digits);
                    if (d.DL_MAX >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement) dZ = Math.Round(d.DL_MAX, digits);
                }
                else
                {
                    // The axial limit applies to the global axis the pipe runs along. For example,
                    // with VH = (1,0,0), X uses the axial limit and Z uses the lateral limit.
                    double limitX = coor.COOR_VH.X.Abs() > 0.99 ? DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement : DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement;
                    double limitZ = coor.COOR_VH.Z.Abs() > 0.99 ? DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement : DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement;
                    if (d.DX_MAX.Abs() >= limitX) dX = Math.Round(d.DX_MAX, digits);
                    if (d.DZ_MAX.Abs() >= limitZ) dZ = Math.Round(d.DZ_MAX, digits);
                }
                if (d.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement) dY = Math.Round(d.DY_LIFTOFF, digits);
                // A node whose three values all fall below their limits gets no label.
                if (dX == 0 && dZ == 0 && dY == 0) continue;

                if (isAlongPipe)
                {
                    // Signs from the plan displacement projected on the pipe and on its horizontal normal.
                    var along = new Vector3D(coor.COOR_VH.X, 0, coor.COOR_VH.Z);
                    var normal = new Vector3D(-coor.COOR_VH.Z, 0, coor.COOR_VH.X);
                    var plan = new Vector3D(d.DX_MAX, 0, d.DZ_MAX);
                    // For example, with VH = (0.707,0,0.707), DX = -2 and DZ = -1, along·plan =
                    // -2.12, so dX is negated; normal·plan = 0.707, so dZ keeps its sign.
                    // UpdateDADLwithSign then receives both values by reference and may change
                    // them.
                    if (Vector3D.DotProduct(along, plan) < 0) dX = -dX;
                    if (Vector3D.DotProduct(normal, plan) < 0) dZ = -dZ;
                    DISPLACEMENTS_TBL.UpdateDADLwithSign(d.COOR_TBL.COOR_VH, d.DX_MAX, d.DZ_MAX, ref dX, ref dZ);
                }

                // The second argument is true only for bend nodes.
                var displ = new DISPL_3D(d.NODE, bendNodes.Contains(d.NODE), report.CII_EL_TBLs, report.CII_COOR_TBLs, isAlongPipe, dX, dZ, dY, heightforText, masterSReport);
                dISPL_3Ds.Add(displ);
                // Arrows, labels and leader lines go to SortViewPort only, matching the removal
                // loop at the top.
                foreach (var v in displ.V3Ds) SortViewPort.Children.Add(v);
                foreach (var t in displ.T_V3Ds)
                {
                    SortViewPort.Children.Add(t);
                    if (t.LeaderLine != null) SortViewPort.Children.Add(t.LeaderLine);
                }
            }
        }
    }
}
