/*
 * Builds the change-review rows shown in lstChanges, one for each sPDF that has an ISO source,
 * taken in order of its lowest node number. For each sPDF, a report is built from sReport and
 * compared with the model by coordinates. The resulting change points fill the row's layout and
 * support notes. Restraint tags from the sPDF's model are also placed on the nearest coordinate
 * node within a size-based tolerance. CNG_REVIEW_TBLs is form state that is cleared at the start
 * and bound to the list at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Data;
using System.IO;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using DrawingPoint = System.Windows.Point;
using System.Data.OleDb;
using RalleTro;

namespace S_Report
{
    public partial class FrmSReport : Window
    {

        public void Show_Changes()
        {
            // Cleared first so that calling this again rebuilds the rows instead of appending to
            // the old ones.
            CNG_REVIEW_TBLs.Clear();

            List<int> Nodes_Running = new List<int>();
            List<int> Nodes_Anchor = new List<int>();
            // Both node lists are filled by reference once and then reused for every sPDF's
            // report.
            sReport.Return_Nodes_Continued(ref Nodes_Running, ref Nodes_Anchor);

            RalleTro.Tools.SReport R1; bool IsAllConfig = false; bool Rigid = false;
            foreach (SPDF S in sPDFs.Where(r => r.IsWithISOSource).OrderBy(r => r.MinNodeNo))
            {
                CNG_REVIEW_TBLs.Add(new RalleTro.Tools.CNG_SPDF_TBL()
                { CNG_FID = S.FILE_ID, CNG_SPDF_NAME = S.Name_sPDF });
                // The row just added is read back so the steps below can fill its fields in place.
                RalleTro.Tools.CNG_SPDF_TBL CNG_REVIEW_TBL = CNG_REVIEW_TBLs.Last();

                //  sPDF的Report轉換
                R1 = new RalleTro.Tools.SReport(NorthDir);
                R1 = sReport.ReturnSReportforsPDF(S.FILE_ID,S.sGenM, Nodes_Running, Nodes_Anchor);

                List<CNG_POINT_TBL> Table_CNG_POINT_TBLs = new List<CNG_POINT_TBL>();
                ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord(RalleTro.Tools.sPDFViewModes.Default, S.Name_PDF2, NorthDir,
                   RalleTro.Tools.EL_PRITERO.UNIT_L, new List<object> { S.sGenM },
                    R1, Table_CNG_POINT_TBLs, ref IsAllConfig, ref Rigid, Refspanbetween: -1, 
                    IsISOSourceforMultiple: S.IsISOSourceforMultiple);
                ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(Table_CNG_POINT_TBLs);
                
                //layout
                List<string> TXTs = new List<string>();
                var C1 = Table_CNG_POINT_TBLs.Where(r => r.IsLayoutChanged == true);
                // Keyword matching ignores case through ToUpper, and one point can add several
                // lines if its note names more than one part. A changed point whose note names
                // none of the three parts adds no text, but the row is still flagged as changed.
                if (C1.Count() > 0)
                {
                    foreach (var item in C1.Where(r => r.CNG_NOTES_LAYOUT.ToUpper().Contains("ELBOW")))
                    { TXTs.Add($"● Elbow, Node[{item.CNG_NODE_SHOW}] changed.");  }
                    foreach (var item in C1.Where(r => r.CNG_NOTES_LAYOUT.ToUpper().Contains("REDUCER")))
                    { TXTs.Add($"● Reducer, Node[{item.CNG_NODE_SHOW}] changed."); }
                    foreach (var item in C1.Where(r => r.CNG_NOTES_LAYOUT.ToUpper().Contains("REDUCING FLANGE")))
                    { TXTs.Add($"● Reducing Flange, Node[{item.CNG_NODE_SHOW}] changed."); }
                    CNG_REVIEW_TBL.CNG_NOTES_LAYOUT = string.Join("\r\n", TXTs);
                    CNG_REVIEW_TBL.IsLayoutChanged = true;
                }
                else { CNG_REVIEW_TBL.CNG_NOTES_LAYOUT = "-"; CNG_REVIEW_TBL.IsLayoutChanged = false; }


                // Converts the inch-based tolerances below when the coordinates are in
                // millimetres.
                double multiplier = (sReport.COOR_UNIT_L == RalleTro.Tools.Unit_Ls.mm) ? 25.4 : 1;
                // Support
                var rl = S.sGenM.ORI_REST_TBLs.Where(r => r.REST_FID == CNG_REVIEW_TBL.CNG_FID).ToList();
                // For a multiple-source sPDF, a restraint is kept only if it lies inside the box
                // around R1's coordinates, widened on each side by b (4 for inch, 100 otherwise).
                // If R1 has no coordinates, no restraints are kept.
                if (S.IsISOSourceforMultiple == true)
                {
                    double b = (RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch) ? 4 : 100;
                    if (R1.CII_COOR_TBLs.Count() > 0)
                    {
                        double minx = R1.CII_COOR_TBLs.Min(r => r.COOR_X) - b; double miny = R1.CII_COOR_TBLs.Min(r => r.COOR_Y) - b; double minz = R1.CII_COOR_TBLs.Min(r => r.COOR_Z) - b;
                        double maxx = R1.CII_COOR_TBLs.Max(r => r.COOR_X) + b; double maxy = R1.CII_COOR_TBLs.Max(r => r.COOR_Y) + b; double maxz = R1.CII_COOR_TBLs.Max(r => r.COOR_Z) + b;
                        rl = rl.Where(r => r.REST_X >= minx && r.REST_Y >= miny && r.REST_Z >= minz && r.REST_X <= maxx && r.REST_Y <= maxy && r.REST_Z <= maxz).ToList();
                    }
                    else { rl = new List<RalleTro.Tools.ORI_REST_TBL>(); }
                }
                bool Is_More_Than_100_words = false;
                foreach (var item in rl)
                {
                    // Picks the closest sReport coordinate within the larger of 4 and half of
                    // COOR_REF_PSIZEN, times the multiplier. For example, 12 in mm gives max(4, 6)
                    // * 25.4 = 152.4. If nothing is in range, node stays 0 and is shown as "-".
                    var C2 = sReport.CII_COOR_TBLs.Where(r => RalleTro.Tools.MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z,item.REST_X,item.REST_Y,item.REST_Z) < Math.Max(4,0.5*r.COOR_REF_PSIZEN)*multiplier)
                             .OrderBy(r => RalleTro.Tools.MyFunctions.Dis(r.COOR_X,r.COOR_Y,r.COOR_Z,item.REST_X,item.REST_Y,item.REST_Z)).FirstOrDefault();
                    int node = 0;
                    if (C2 != null) { node = C2.COOR_NODE; }
                  
                    if (CNG_REVIEW_TBL.CNG_TAGs == "")
                    { CNG_REVIEW_TBL.CNG_TAGs = $"● Node[{(node != 0 ? node.ToString() : "-")}]: {string.Join("; ", item.REST_TAGs)}"; }
                    else
                    {
                        // Tags are appended only while the text is under 400 characters. After
                        // that, the remaining restraints are dropped and "..." is added once after
                        // the loop.
                        if (CNG_REVIEW_TBL.CNG_TAGs.Length < 400)
                        {
                            CNG_REVIEW_TBL.CNG_TAGs += "\r\n" + $"● Node[{(node != 0 ? node.ToString() : "-")}]: {string.Join("; ", item.REST_TAGs)}";
                        }
                        else { Is_More_Than_100_words = true; }
                    }
                }
                if (Is_More_Than_100_words == true)
                { CNG_REVIEW_TBL.CNG_TAGs += "\r\n" + "..."; }
                
                TXTs.Clear();
                var C3 = Table_CNG_POINT_TBLs.Where(r => r.IsSupportChanged == true);
                if (C3.Count() > 0)
                {
                    foreach (var item in C3)
                    {
                        int no = item.CNG_NODE2;
                        // A change point with no node gets its north, east and elevation values
                        // mapped to X, Y and Z using NorthDir. With "-X", X is -north and Z is
                        // -east. Otherwise X is east and Z is -north. Y is always the elevation.
                        // The result is then matched to the nearest node with the same tolerance
                        // as the restraints.
                        if(no == 0)
                        {
                            double tx = NorthDir== "-X"? -item.CNG_NORTH:item.CNG_EAST;
                            double tz = NorthDir == "-X"? -item.CNG_EAST:- item.CNG_NORTH;
                            double ty = item.CNG_EL;
                            RalleTro.Tools.CII_COOR_TBL node2 = sReport.CII_COOR_TBLs.Where(r => RalleTro.Tools.MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z, tx, ty, tz) < Math.Max(4, 0.5 * r.COOR_REF_PSIZEN) * multiplier)
                           .OrderBy(r => RalleTro.Tools.MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z, tx, ty, tz)).FirstOrDefault();
                            if (node2 != null) { no = node2.COOR_NODE; }
                        }
                        string TM = item.CNG_NOTES_SUPPORT;
                        // Either form of the support-type prefix becomes a node label, and "to be
                        // " is removed to shorten the note.
                        TM = TM.Replace("Support type(s)-all,", $"● Node[{(no != 0 ? no.ToString() : "-")}]: ");
                        TM = TM.Replace("Support type(s),", $"● Node[{(no != 0 ? no.ToString() : "-")}]: ");
                        TM = TM.Replace("to be ", "");
                        TXTs.Add(TM);
                    }
                    CNG_REVIEW_TBL.CNG_NOTES_SUPPORT = string.Join("\r\n", TXTs);
                    CNG_REVIEW_TBL.IsSupportChanged = true;
                }
                else { CNG_REVIEW_TBL.CNG_NOTES_SUPPORT = "-"; CNG_REVIEW_TBL.IsSupportChanged = false; }
            }

            // The rows are built in node order but shown ordered by file ID.
            this.lstChanges.ItemsSource = CNG_REVIEW_TBLs.OrderBy(r => r.CNG_FID);
            // Forcing the width to 0 when it is already NaN makes the NaN assignment below a real
            // change, so the auto-sized column is measured again for the new content.
            if (double.IsNaN(gvChanges.Columns[1].Width)) gvChanges.Columns[1].Width = 0;
            gvChanges.Columns[1].Width = double.NaN;
            lstChanges.Items.Refresh();
        } 
    }
}
