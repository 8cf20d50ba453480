/*
 * Builds the change-review list shown in this window. Each sPDF that has an ISO source, taken in
 * order of its lowest node, gets one row. For that row the code derives a per-file SReport and
 * collects changed points through ModelComparison. From those points and the file's restraints it
 * writes layout notes, restraint tags and support notes. The method shares the sReport, sPDFs,
 * NorthDir and CNG_REVIEW_TBLs fields, then binds the rows to lstChanges and forces column 1 to
 * re-measure.
 */
using RalleTro;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace S_Report
{
    public partial class FrmSReport : Window
    {
        public void Show_Changes()
        {
            // Clearing first lets repeated calls rebuild the list instead of appending duplicate
            // rows.
            CNG_REVIEW_TBLs.Clear();

            List<int> Bend_Nodes = new List<int>();
            List<int> Reducing_Flange_Nodes = new List<int>();
            // Bend and reducing-flange node lists are filled once and passed to every per-file
            // report built in the loop.
            sReport.Return_Nodes_Continued(ref Bend_Nodes, ref Reducing_Flange_Nodes);
            SReport sReport_Updated;
            bool a = false, b = false;
            foreach (var item in sPDFs.Where(r => r.IsWithISOSource).OrderBy(r => r.MinNodeNo))
            {
                CNG_REVIEW_TBLs.Add(new CNG_SPDF_TBL()
                {
                    CNG_FID = item.FILE_ID,
                    CNG_SPDF_NAME = item.Name_sPDF,
                });
                #region CNG_NOTES
                // row is the object just added to CNG_REVIEW_TBLs, so the assignments below change
                // the entry that gets displayed.
                CNG_SPDF_TBL row = CNG_REVIEW_TBLs.Last();
                sReport_Updated = new SReport(NorthDir);
                sReport_Updated = sReport.ReturnSReportforsPDF(item.FILE_ID, item.sGenM, Bend_Nodes, Reducing_Flange_Nodes);

                List<CNG_POINT_TBL> CNG_POINT_TBLs_a = new List<CNG_POINT_TBL>();
                // Fills CNG_POINT_TBLs_a with the compared points for this file; the layout and
                // support notes below are built only from this list.
                ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord(0, item.Name_PDF2, NorthDir
                    , EL_PRITERO.UNIT_L, new List<object> { item.sGenM }, sReport_Updated
                    , CNG_POINT_TBLs_a, out a, out b, -1, item.IsISOSourceforMultiple);
                ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(CNG_POINT_TBLs_a);

                List<string> list = new List<string>();//ChangeLayout
                // This query is lazy, so it is evaluated again by Count and by each of the three
                // loops.
                var CNG_POINT_TBLs = CNG_POINT_TBLs_a.Where(r => r.IsLayoutChanged);
                if (CNG_POINT_TBLs.Count() > 0)
                {
                    // Matching uppercases the note, so case does not matter. A note that mentions
                    // both elbow and reducer is listed twice, and the lines come out grouped by
                    // component type.
                    foreach (var item_t in CNG_POINT_TBLs.Where(r => r.CNG_NOTES_LAYOUT.ToUpper().Contains("ELBOW")))
                    {
                        list.Add("● Elbow, Node[" + item_t.CNG_NODE_SHOW + "] changed.");
                    }
                    foreach (var item_t in CNG_POINT_TBLs.Where(r => r.CNG_NOTES_LAYOUT.ToUpper().Contains("REDUCER")))
                    {
                        list.Add("● Reducer, Node[" + item_t.CNG_NODE_SHOW + "] changed.");
                    }
                    foreach (var item_t in CNG_POINT_TBLs.Where(r => r.CNG_NOTES_LAYOUT.ToUpper().Contains("REDUCING FLANGE")))
                    {
                        list.Add("● Reducing Flange, Node[" + item_t.CNG_NODE_SHOW + "] changed.");
                    }
                    // If no flagged point mentions any of the three types, the note becomes an
                    // empty string while IsLayoutChanged is still set.
                    row.CNG_NOTES_LAYOUT = string.Join("\r\n", list);
                    row.IsLayoutChanged = true;
                }
                else
                {
                    row.CNG_NOTES_LAYOUT = "-";
                    row.IsLayoutChanged = false;
                }

                // Coordinates in mm scale the inch-based match tolerance below by 25.4.
                double multiplier = sReport.COOR_UNIT_L == RalleTro.Tools.Unit_Ls.mm ? 25.4 : 1;
                var ORI_REST_TBLs = item.sGenM.ORI_REST_TBLs.Where(r => r.REST_FID == row.CNG_FID).ToList();
                if (item.IsISOSourceforMultiple)
                {
                    // Padding around the coordinate bounding box is 4 in inch units and 100
                    // otherwise. For example, an X range of 0..500 keeps restraints with X from
                    // -100 to 600.
                    double fid_dis = EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch ? 4 : 100;
                    if (sReport_Updated.CII_COOR_TBLs.Count() > 0)
                    {
                        double minX = sReport_Updated.CII_COOR_TBLs.Min(r => r.COOR_X) - fid_dis;
                        double minY = sReport_Updated.CII_COOR_TBLs.Min(r => r.COOR_Y) - fid_dis;
                        double minZ = sReport_Updated.CII_COOR_TBLs.Min(r => r.COOR_Z) - fid_dis;
                        double maxX = sReport_Updated.CII_COOR_TBLs.Max(r => r.COOR_X) + fid_dis;
                        double maxY = sReport_Updated.CII_COOR_TBLs.Max(r => r.COOR_Y) + fid_dis;
                        double maxZ = sReport_Updated.CII_COOR_TBLs.Max(r => r.COOR_Z) + fid_dis;
                        ORI_REST_TBLs = ORI_REST_TBLs.Where(r =>
                            r.REST_X >= minX &&
                            r.REST_Y >= minY &&
                            r.REST_Z >= minZ &&
                            r.REST_X <= maxX &&
                            r.REST_Y <= maxY &&
                            r.REST_Z <= maxZ
                        ).ToList();
                    }
                    else
                    {
                        // A report with no coordinates keeps no restraints for a multi-file
                        // source.
                        ORI_REST_TBLs = new List<ORI_REST_TBL>();
                    }
                }

                bool IsAddDot = false;
                foreach (var item_t in ORI_REST_TBLs)
                {
                    // Picks the nearest node of the full sReport within max(4, half
                    // COOR_REF_PSIZEN) times the multiplier. For PSIZEN 12 in mm this gives max(4,
                    // 6) × 25.4 = 152.4.
                    var CII_COOR_TBL = sReport.CII_COOR_TBLs.Where(r =>
                        MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z
                        , item_t.REST_X, item_t.REST_Y, item_t.REST_Z)
                        < Math.Max(4, 0.5 * r.COOR_REF_PSIZEN) * multiplier)
                        .OrderBy(r =>
                                MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z
                            , item_t.REST_X, item_t.REST_Y, item_t.REST_Z)
                        ).FirstOrDefault();

                    // NODE stays 0 when no node is close enough, and it is printed as "-".
                    int NODE = 0;
                    if (CII_COOR_TBL != null)
                    {
                        NODE = CII_COOR_TBL.COOR_NODE;
                    }

                    // The first tag line is written without a leading line break.
                    if (row.CNG_TAGs == "")
                    {
                        row.CNG_TAGs = "● Node[" + (NODE == 0 ? "-" : NODE + "") + "]: " + string.Join("; ", item_t.REST_TAGs);
                    }
                    else
                    {
                        // The length is checked before appending, so the text can pass 400
                        // characters once. Any later restraints are dropped and marked by a single
                        // "..." at the end.
                        if (row.CNG_TAGs.Length < 400)
                        {
                            row.CNG_TAGs += "\r\n● Node[" + (NODE == 0 ? "-" : NODE + "") + "]: " + string.Join("; ", item_t.REST_TAGs);
                        }
                        else
                        {
                            IsAddDot = true;
                        }
                    }
                }
                if (IsAddDot) row.CNG_TAGs += "\r\n...";

                // The layout list is reused for the support notes.
                list.Clear();
                var CNG_POINT_TBLs_Support = CNG_POINT_TBLs_a.Where(r => r.IsSupportChanged);//CNG_NOTES_SUPPORT
                if (CNG_POINT_TBLs_Support.Count() > 0)
                {
                    foreach (var item_t in CNG_POINT_TBLs_Support)
                    {
                        // When the point has no node number, its north/east/elevation position is
                        // mapped back to model axes to search for one.
                        int NODE = item_t.CNG_NODE2;
                        if (NODE == 0)
                        {
                            // With "-X" north, X = -north and Z = -east. Otherwise X = east and Z
                            // = -north, so north 10, east 3 gives X 3, Z -10.
                            double X = NorthDir == "-X" ? -item_t.CNG_NORTH : item_t.CNG_EAST;
                            double Z = NorthDir == "-X" ? -item_t.CNG_EAST : -item_t.CNG_NORTH;
                            double Y = item_t.CNG_EL;
                            var CII_COOR_TBL = sReport.CII_COOR_TBLs.Where(r =>
                                MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z
                                , X, Y, Z) < Math.Max(4, 0.5 * r.COOR_REF_PSIZEN) * multiplier)
                                .OrderBy(r =>
                                        MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z
                                    , X, Y, Z)
                                ).FirstOrDefault();
                            if (CII_COOR_TBL != null)
                            {
                                NODE = CII_COOR_TBL.COOR_NODE;
                            }
                        }

                        string text = item_t.CNG_NOTES_SUPPORT;
                        // Both support prefixes become a node label, and "to be " is removed to
                        // shorten the sentence.
                        text = text.Replace("Support type(s)-all,", "● Node[" + (NODE == 0 ? "-" : NODE + "") + "]: ");
                        text = text.Replace("Support type(s),", "● Node[" + (NODE == 0 ? "-" : NODE + "") + "]: ");
                        text = text.Replace("to be ", "");
                        list.Add(text);
                    }

                    row.CNG_NOTES_SUPPORT = string.Join("\r\n", list);
                    row.IsSupportChanged = true;
                }
                else
                {
                    row.CNG_NOTES_SUPPORT = "-";
                    row.IsSupportChanged = false;
                }
                #endregion CNG_NOTES
            }
            // Rows are displayed ordered by file ID, not by the node order in which they were
            // built.
            lstChanges.ItemsSource = CNG_REVIEW_TBLs.OrderBy(r => r.CNG_FID);
            // Setting the width to 0 before NaN makes the assignment a real change, so the column
            // auto-sizes to its new content.
            if (double.IsNaN(gvChanges.Columns[1].Width)) gvChanges.Columns[1].Width = 0d;
            gvChanges.Columns[1].Width = double.NaN;
            lstChanges.Items.Refresh();
        }
    }
}
