/*
 * Draws a dimension between two selected piping elements or supports in the 3D viewport and writes
 * the X, Y and Z gaps into txtDistance. Show_Dim first takes the previous dimension's visuals out
 * of MainViewPort. It then picks a start element, an end element and a coordinate list, either
 * from which selection flags are set or, for the comparison table, from the dIM_ fields. The
 * chosen pair goes into a new DIM_3D, whose V3Ds and T_V3Ds are added to the viewport and whose
 * PointS and PointE give the distance text. The dIM_3D field carries state between calls, because
 * the next call removes the drawn visuals through it.
 */
#pragma warning disable CS8600

#pragma warning disable CS8602

#pragma warning disable CS8605 // Unboxing a possibly null value.

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor.


namespace S_Gen
{
    #region Using Directives

    using RalleTro;
    using RalleTro.Extensions;
    using RalleTro.Tools;
    using HelixToolkit.Wpf;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using System.Windows.Resources;
    using static RalleTro.Tools.DIM_3D;

    #endregion

    /// <summary>
    /// Interaction logic for FrmSGenPlot.xaml
    /// </summary>
    public partial class FrmSGenPlot : Window
    {
        /// <summary>
        /// Rebuilds the dimension on every call. Without a comparison table the four selection
        /// branches are tried in order, and at most one runs; if no flag combination matches,
        /// nothing is drawn and the text shows empty values.
        /// </summary>
        void Show_Dim(bool isPerComparisonTable = false)
        {
            // Removal has to happen before dIM_3D is replaced, because the field is how these
            // visuals are found again; once it is overwritten they would stay in the viewport.
            if (dIM_3D != null)
            {
                foreach (var visual3D in dIM_3D.V3Ds)
                {
                    MainViewPort.Children.Remove(visual3D);
                }
                foreach (var t_Visual in dIM_3D.T_V3Ds)
                {
                    MainViewPort.Children.Remove(t_Visual);
                }
            }
            // Cleared so that any path that builds no new dimension leaves the distance text blank
            // instead of showing stale points.
            dIM_3D = null;
            if (!isPerComparisonTable)
            {
                // These placeholder instances are either overwritten or set to null in each branch
                // that uses them.
                CII_EL_TBL e1I_3D_ELTBL = new(), e1I_3D_ELTBL1 = new();
                // min stays 0 when nothing is selected. The min > 0 test below then also treats a
                // selection whose lowest SORT is 0 or negative as empty.
                int min = 0, max = 0;
                if (IsSGen_3D_EL_Selected == true && IsSGen_CII_EL_Selected == false)
                {
                    if (sGen_3D.EL_3Ds.Where(r => r.IsSelected).Count() > 0)
                    {
                        // For example, selected SORT values 3, 5 and 4 give min 3 and max 5, so
                        // the dimension runs from the table row with EL_REF_SORT 3 to the one with
                        // EL_REF_SORT 5.
                        min = sGen_3D.EL_3Ds.Where(r => r.IsSelected).Min(r => r.SORT);
                        max = sGen_3D.EL_3Ds.Where(r => r.IsSelected).Max(r => r.SORT);
                    }
                    if (min > 0)
                    {
                        // First throws if no CII_EL_TBLs row has a matching EL_REF_SORT, so every
                        // selected SORT must have a row.
                        e1I_3D_ELTBL = sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_SORT == min).First();
                        e1I_3D_ELTBL1 = sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_SORT == max).First();
                    }
                    else
                    {
                        e1I_3D_ELTBL = null;
                        e1I_3D_ELTBL1 = null;
                    }
                    if (e1I_3D_ELTBL != null)
                    {
                        // The whole sGen_3D coordinate list is passed here, whereas the mixed
                        // branches further down pass exactly two hand-picked entries.
                        dIM_3D = new(e1I_3D_ELTBL, e1I_3D_ELTBL1, sGen_3D.CII_COOR_TBLs, MyPrograms.CAESAR_II_3D, false, false);
                        foreach (var visual3D in dIM_3D.V3Ds)
                        {
                            MainViewPort.Children.Add(visual3D);
                        }
                        foreach (var t_Visual in dIM_3D.T_V3Ds)
                        {
                            MainViewPort.Children.Add(t_Visual);
                        }
                    }
                }
                else if (IsSGen_CII_EL_Selected == true && IsSGen_3D_EL_Selected == false)
                {
                    if (sGen_CII.EL_3DMs.Where(r => r.IsSelected).Count() > 0)
                    {
                        // The same ordering feeds First and Last, giving the lowest-SORT and
                        // highest-SORT selected elements. With a single selection, both ends are
                        // the same element.
                        e1I_3D_ELTBL = sGen_CII.EL_3DMs.Where(r => r.IsSelected).OrderBy(r => r.SORT).Select(r => r.EL_TBL).First();
                        e1I_3D_ELTBL1 = sGen_CII.EL_3DMs.Where(r => r.IsSelected).OrderBy(r => r.SORT).Select(r => r.EL_TBL).Last();
                    }
                    else
                    {
                        e1I_3D_ELTBL = null;
                        e1I_3D_ELTBL1 = null;
                    }
                    if (e1I_3D_ELTBL != null)
                    {
                        // Copied into a new list, so the removals below change only this list and
                        // not sGen_CII.CII_COOR_TBLs.
                        List<CII_COOR_TBL> rescII_COOR_TBLs = [];
                        rescII_COOR_TBLs.AddRange(sGen_CII.CII_COOR_TBLs);
                        // The report coordinates are gathered only when sGen_CII has none of its
                        // own.
                        if (rescII_COOR_TBLs.Count() == 0)
                        {
                            foreach (var item in frmSGen.sPDFs_Ref.Where(r => r.sReport != null))
                            {
                                rescII_COOR_TBLs.AddRange(item.sReport.CII_COOR_TBLs);
                            }
                            // Finds duplicate nodes across reports. For each pair sharing a
                            // COOR_NODE, the entry with the higher COOR_FID is selected. For
                            // example, node 10 present in FID 1 and FID 2 loses its FID 2 entry.
                            // Entries that share both node and FID are not matched and stay.
                            var r1_COOR = from r1 in rescII_COOR_TBLs
                                          join r2 in rescII_COOR_TBLs on
                                          r1.COOR_NODE equals r2.COOR_NODE
                                          where r1.COOR_FID < r2.COOR_FID
                                          select r2;
                            // ToList materialises the matches first, because the query reads the
                            // same list that Remove is changing.
                            foreach (var item in r1_COOR.ToList())
                            {
                                rescII_COOR_TBLs.Remove(item);
                            }
                        }
                        dIM_3D = new(e1I_3D_ELTBL, e1I_3D_ELTBL1, rescII_COOR_TBLs, MyPrograms.CAESAR_II_3D, false, false);
                        foreach (var visual3D in dIM_3D.V3Ds)
                        {
                            MainViewPort.Children.Add(visual3D);
                        }
                        foreach (var t_Visual in dIM_3D.T_V3Ds)
                        {
                            MainViewPort.Children.Add(t_Visual);
                        }
                    }

                }
                else if (IsSGen_3D_EL_Selected == true && IsSGen_CII_EL_Selected == true)
                {
                    List<CII_COOR_TBL> cII_COOR_TBLs = [];
                    // On the CII side the start element is the one directly after the first
                    // selected elbow, found by matching FILE_ID and SORT + 1. For example, an
                    // elbow at SORT 7 yields the element at SORT 8 of the same file.
                    e1I_3D_ELTBL = (from r1 in sGen_CII.EL_3DMs.Where(r => r.IsSelected && r.IsElbow).OrderBy(r => r.SORT)
                                    join r2 in sGen_CII.EL_3DMs on new { FileID = r1.FILE_ID, Node = r1.SORT + 1 } equals new { FileID = r2.FILE_ID, Node = r2.SORT }
                                    select r2.EL_TBL).FirstOrDefault();
                    if (e1I_3D_ELTBL == null)
                    {
                        // Second choice is the first selected rigid element whose EL_RBAUX names a
                        // rigid entry in the same file and whose EL_FROM equals that entry's
                        // RIGI_REF_NODE.
                        CII_EL_TBL? cII_EL_TBL = (from r1 in sGen_CII.EL_3DMs.Where(r => r.IsSelected && r.IsRB).OrderBy(r => r.SORT)
                                                  join r2 in sGen_CII.CII_RIGID_TBLs on
                                                  new { fileId = r1.FILE_ID, rbaux = r1.EL_TBL.EL_RBAUX } equals
                                                  new { fileId = r2.RIGI_FID, rbaux = r2.RIGI_ID }
                                                  where r1.EL_FROM == r2.RIGI_REF_NODE
                                                  select r1.EL_TBL).FirstOrDefault();
                        e1I_3D_ELTBL = cII_EL_TBL;
                    }

                    if (e1I_3D_ELTBL == null)
                    {
                        // Last resort is simply the lowest-SORT selected element.
                        e1I_3D_ELTBL = (from r in sGen_CII.EL_3DMs.Where(r => r.IsSelected).OrderBy(r => r.SORT) select r.EL_TBL).FirstOrDefault();
                    }
                    if (e1I_3D_ELTBL != null)
                    {
                        // The start point is the coordinate of the start element's EL_FROM node.
                        // It is looked up in sGen_CII or, failing that, in the first report that
                        // has the node.
                        CII_COOR_TBL? cII_COORToCheck = null;
                        if (sGen_CII.CII_COOR_TBLs.Count() > 0)
                        {
                            cII_COORToCheck = sGen_CII.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == e1I_3D_ELTBL.EL_FROM);
                        }
                        else
                        {
                            foreach (var item in frmSGen.sPDFs_Ref.Where(r => r.sReport != null))
                            {
                                cII_COORToCheck = item.sReport.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == e1I_3D_ELTBL.EL_FROM);
                                if (cII_COORToCheck != null)
                                {
                                    break;
                                }
                            }
                        }
                        if (cII_COORToCheck != null)
                        {
                            cII_COOR_TBLs.Add(cII_COORToCheck);
                            // On the 3D side the selected elbow itself is used, not the element
                            // after it, and its EL_TO node gives the end point.
                            e1I_3D_ELTBL1 = sGen_3D.EL_3Ds.Where(r => r.IsSelected && r.IsElbow).OrderBy(r => r.SORT).Select(r => r.EL_TBL).FirstOrDefault();
                            if (e1I_3D_ELTBL1 == null)
                            {
                                CII_EL_TBL? cII_EL_TBL = (from r1 in sGen_3D.EL_3Ds.Where(r => r.IsSelected && r.IsRB).OrderBy(r => r.SORT)
                                                          join r2 in sGen_3D.CII_RIGID_TBLs on
                                                          new { fileId = r1.FILE_ID, rbaux = r1.EL_TBL.EL_RBAUX } equals
                                                          new { fileId = r2.RIGI_FID, rbaux = r2.RIGI_ID }
                                                          where r1.EL_FROM == r2.RIGI_REF_NODE
                                                          select r1.EL_TBL).FirstOrDefault();
                                e1I_3D_ELTBL1 = cII_EL_TBL;
                            }
                            if (e1I_3D_ELTBL1 == null)
                            {
                                e1I_3D_ELTBL1 = sGen_3D.EL_3Ds.Where(r => r.IsSelected).OrderBy(r => r.SORT).Select(r => r.EL_TBL).FirstOrDefault();
                            }
                            // At this point cII_COOR_TBLs holds the start coordinate; the end
                            // coordinate is appended next, so the list order is start, then end.
                            var c2II_COOR_TBL = sGen_3D.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == e1I_3D_ELTBL1.EL_TO);
                            if (c2II_COOR_TBL != null)
                            {
                                cII_COOR_TBLs.Add(c2II_COOR_TBL);
                            }
                            else
                            {
                                // Setting the start element to null cancels drawing when either
                                // end coordinate is missing, since the check below tests only
                                // e1I_3D_ELTBL.
                                e1I_3D_ELTBL = null;
                            }

                        }
                        else
                        {
                            e1I_3D_ELTBL = null;
                        }
                    }
                    if (e1I_3D_ELTBL != null)
                    {

                        // The mixed CII/3D branches pass true as the fifth argument, while the
                        // single-source branches pass false.
                        dIM_3D = new(e1I_3D_ELTBL, e1I_3D_ELTBL1, cII_COOR_TBLs, MyPrograms.CAESAR_II_3D, true, false);
                        foreach (var visual3D in dIM_3D.V3Ds)
                        {
                            MainViewPort.Children.Add(visual3D);
                        }
                        foreach (var t_Visual in dIM_3D.T_V3Ds)
                        {
                            MainViewPort.Children.Add(t_Visual);
                        }
                    }
                }
                else if (IsSGen_3D_SUPP_Selected == true && IsSGen_CII_SUPP_Selected == true)
                {
                    List<CII_COOR_TBL> cII_COOR_TBLs = [];
                    // First throws unless at least one support is selected on each side; only the
                    // first selected support of each side is used.
                    var nODE = sGen_CII.SUPP_3DMs.Where(r => r.IsSelected).First().NODE;
                    var nODE1 = sGen_3D.SUPP_3Ds.Where(r => r.IsSelected).First().NODE;
                    // The CII element starting at the CII support node and the 3D element ending
                    // at the 3D support node give the two ends.
                    e1I_3D_ELTBL = sGen_CII.EL_3DMs.Where(r => r.EL_FROM == nODE).FirstOrDefault()?.EL_TBL;
                    // Each early return in this branch skips the update at the end, so txtDistance
                    // keeps its previous text.
                    if (e1I_3D_ELTBL == null) return;
                    CII_COOR_TBL? cII_COORToCheck = null;
                    if (sGen_CII.CII_COOR_TBLs.Count() > 0)
                    {
                        cII_COORToCheck = sGen_CII.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == e1I_3D_ELTBL.EL_FROM);
                    }
                    else
                    {
                        foreach (var item in frmSGen.sPDFs_Ref.Where(r => r.sReport != null))
                        {
                            cII_COORToCheck = item.sReport.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == e1I_3D_ELTBL.EL_FROM);
                            if (cII_COORToCheck != null)
                            {
                                break;
                            }
                        }
                    }
                    if (cII_COORToCheck == null) return;
                    cII_COOR_TBLs.Add(cII_COORToCheck);
                    e1I_3D_ELTBL1 = sGen_3D.EL_3Ds.Where(r => r.EL_TO == nODE1).FirstOrDefault()?.EL_TBL;
                    if (e1I_3D_ELTBL1 == null) return;
                    var c2II_COOR_TBL = sGen_3D.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == e1I_3D_ELTBL1.EL_TO);
                    if (c2II_COOR_TBL == null) return;
                    cII_COOR_TBLs.Add(c2II_COOR_TBL);
                    dIM_3D = new(e1I_3D_ELTBL, e1I_3D_ELTBL1, cII_COOR_TBLs, MyPrograms.CAESAR_II_3D, true, false);
                    foreach (var visual3D in dIM_3D.V3Ds)
                    {
                        MainViewPort.Children.Add(visual3D);
                    }
                    foreach (var t_Visual in dIM_3D.T_V3Ds)
                    {
                        MainViewPort.Children.Add(t_Visual);
                    }
                }

            }
            else
            {
                // Uses the start element, end element and coordinate list stored in the dIM_
                // fields, and needs at least two coordinate entries before it draws.
                if (dIM_EL_PRITERO_From != null && dIM_EL_3D_To != null && dIM_CII_COOR_TBLs.Count() > 1)
                {
                    dIM_3D = new(dIM_EL_PRITERO_From.EL_TBL, dIM_EL_3D_To.EL_TBL, dIM_CII_COOR_TBLs, MyPrograms.CAESAR_II_3D, isPerComparisonTable, false);
                    foreach (var visual3D in dIM_3D.V3Ds)
                    {
                        MainViewPort.Children.Add(visual3D);
                    }
                    foreach (var t_Visual in dIM_3D.T_V3Ds)
                    {
                        MainViewPort.Children.Add(t_Visual);
                    }
                }
            }

            // These stay empty when no dimension was built, producing "DX:, DY:, DZ: ".
            string x = "", y = "", z = "";
            if (dIM_3D != null)
            {
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                {
                    // Scene distances are divided by EL_PRITERO.GPS to get model lengths. With GPS 2,
                    // a scene gap of 1000 shows as 500. Each axis uses the absolute difference, so
                    // direction is lost.
                    x = MyFunctions.ShowFtInch((dIM_3D.PointS.X - dIM_3D.PointE.X).Abs() / EL_PRITERO.GPS, 2);
                    y = MyFunctions.ShowFtInch((dIM_3D.PointS.Y - dIM_3D.PointE.Y).Abs() / EL_PRITERO.GPS, 2);
                    z = MyFunctions.ShowFtInch((dIM_3D.PointS.Z - dIM_3D.PointE.Z).Abs() / EL_PRITERO.GPS, 2);
                }
                else
                {
                    // ToString("0") rounds to whole millimetres. For example, a scene gap of 2470
                    // with GPS 2 shows as "1235 mm".
                    x = ((dIM_3D.PointS.X - dIM_3D.PointE.X).Abs() / EL_PRITERO.GPS).ToString("0") + " mm";
                    y = ((dIM_3D.PointS.Y - dIM_3D.PointE.Y).Abs() / EL_PRITERO.GPS).ToString("0") + " mm";
                    z = ((dIM_3D.PointS.Z - dIM_3D.PointE.Z).Abs() / EL_PRITERO.GPS).ToString("0") + " mm";
                }
            }
            // The fixed format puts a space after "DZ:" but none after "DX:" or "DY:".
            txtDistance.Text = "DX:" + x + ", DY:" + y + ", DZ: " + z;
        }
    }
}
