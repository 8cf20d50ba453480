/*
 * Builds the 3D node-number labels for a report in two passes: restraint and end nodes that have
 * coordinates, then bend nodes whose bend touches none of those nodes. Labels from the previous
 * call are removed from both viewports and nODE_3Ds is cleared before new ones are made, so
 * repeated calls replace labels rather than stack them. Each label gets a GPS-scaled position, a
 * size, a plan direction along the pipe and, for restraint and end nodes, a plan direction towards
 * the nearest beam. New labels and their leader lines go to SortViewPort only.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using static RalleTro.Tools.EL_PRITERO;
using static RalleTro.Tools.MyFunctions;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataFormats = System.Windows.DataFormats;
using Grid = System.Windows.Controls.Grid;
using GroupBox = System.Windows.Controls.GroupBox;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Point = System.Windows.Point;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RadioButton = System.Windows.Controls.RadioButton;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace S_Report
{
    public partial class FrmSmartISO : Window
    {

        private void Show_Node_Numbers(RalleTro.SPDF sPDF, double heightforText)
        {
            // With no report the method returns before clearing anything, so the old labels stay.
            if (sPDF.sReport == null) return;
            foreach (var r1 in nODE_3Ds)
            {
                SortViewPort.Children.Remove(r1.T_V3D);
                MainViewPort.Children.Remove(r1.T_V3D);
                if (r1.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Remove(r1.T_V3D.LeaderLine);
                    MainViewPort.Children.Remove(r1.T_V3D.LeaderLine);
                }
            }
            nODE_3Ds.Clear();

            // Search radius for nearby beams, in model units before GPS scaling: 240 in inch, 6000
            // otherwise.
            double len1 = (Unit_L == Unit_Ls.inch) ? 240 : 6000;
            // Union already drops duplicates, so a node that is both a rest node and an end node
            // gets one label.
            var restNODEs = sPDF.sReport.RestNodes.Union(sPDF.sReport.EndNodes).Distinct().ToList();
            var bendNodeIDS = sPDF.sReport.BendNodes;
            // Only nodes that have a row in the coordinate table are labelled, and that row
            // supplies position, size and direction.
            var joined_data = from r1 in restNODEs
                              join r2 in sPDF.sReport.CII_COOR_TBLs on r1 equals r2.COOR_NODE
                              select r2;

            if (joined_data != null)
                foreach (var r1 in joined_data)
                {
                    var gr = 0.0;
                    var topIN = r1.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    var vx = new Vector3D(r1.COOR_VH.X, r1.COOR_VH.Y, r1.COOR_VH.Z);
                    // For an end node, the first element starting or ending there takes over size
                    // and direction when its OD differs. The direction keeps only X and Z, and a
                    // zero vector is not normalized because normalizing it would give NaN
                    // components.
                    if (sPDF.sReport.EndNodes.Contains(r1.COOR_NODE))
                    {
                        var cE_3 = sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_FROM == r1.COOR_NODE || r.EL_TO == r1.COOR_NODE).FirstOrDefault();
                        if (cE_3 != null && cE_3.EL_REF_PSIZE.PSize_NPS().ODfromNPS() != topIN)
                        {
                            topIN = cE_3.EL_REF_PSIZE.PSize_NPS().ODfromNPS();
                            vx = new Vector3D(cE_3.EL_REF_VX, 0, cE_3.EL_REF_VZ);
                            if (vx.Length != 0) vx.Normalize();
                        }
                    }
                    // gr is OD times GPS; in inch units the OD is divided by 25.4 first, e.g. OD
                    // 168.3 gives 6.626 * GPS. A non-numeric OD leaves gr at 0.
                    if (topIN.IsNumeric()) gr = topIN.ToDouble() * GPS / ((Unit_L == Unit_Ls.inch) ? 25.4 : 1);

                    // Distances are measured in plan, with Y forced to 0, from each beam's PT1 to
                    // the node's scaled X and Z. Beams inside the radius are sorted nearest first;
                    // e.g. in mm with GPS 1, a beam 3000 away qualifies and one 7000 away does
                    // not.
                    var beams_u = colBEAM_3Ds.Where(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1.COOR_X9 * GPS, 0, r1.COOR_Z9 * GPS) < len1 * GPS).OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1.COOR_X9 * GPS, 0, r1.COOR_Z9 * GPS));
                    // vd stays zero when no beam is in range. Otherwise it is the unit plan vector
                    // from the node to the nearest beam's PT1.
                    var vd = new Vector3D(0, 0, 0);
                    if (beams_u != null && beams_u.Count() > 0)
                    {
                        vd = new Vector3D(beams_u.FirstOrDefault().PT1.X - r1.COOR_X9 * GPS, 0, beams_u.FirstOrDefault().PT1.Z - r1.COOR_Z9 * GPS);
                        if (vd.Length != 0) vd.Normalize();
                    }
                    var n_3 = new NODE_3D(sPDF.sReport.NorthDir, r1.COOR_NODE, r1.COOR_X9 * GPS, r1.COOR_Y9 * GPS, r1.COOR_Z9 * GPS, gr, vx, vd, false, heightforText, masterSReport.BendNodes, masterSReport, false, false);
                    nODE_3Ds.Add(n_3);

                    SortViewPort.Children.Add(n_3.T_V3D);
                    if (n_3.T_V3D.LeaderLine != null) SortViewPort.Children.Add(n_3.T_V3D.LeaderLine);
                }
            // With no bend nodes the second pass is skipped.
            if (bendNodeIDS.Count() == 0) return;
            // These are bends whose reference node or any of the three bend nodes is a rest or end
            // node. The first pass has already labelled them, so their IDs are excluded below.
            var bendIDswithSupport = sPDF.sReport.CII_BEND_TBLs.Where(r => restNODEs.Contains(r.BEND_REF_NODE) || restNODEs.Contains(r.BEND_NODE1) || restNODEs.Contains(r.BEND_NODE2) || restNODEs.Contains(r.BEND_NODE3)).Select(r => r.BEND_ID).ToList();
            // Each element with a bend reference outside that list is paired with the coordinates
            // of its EL_TO node and with the element whose EL_REF_SORT is one higher. An element
            // without such a successor is dropped by the inner join.
            var joi = from r1 in sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && bendIDswithSupport.Contains(r.EL_BENDAUX) == false)
                      join r2 in sPDF.sReport.CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
                      join r3 in sPDF.sReport.CII_EL_TBLs on r1.EL_REF_SORT + 1 equals r3.EL_REF_SORT
                      orderby r1.EL_ID
                      select new { r1, r2, r3 };
            var JK2 = joi.Select(r => new { NODE = r.r1.EL_TO, r.r1.EL_OD, VX1 = r.r1.EL_REF_VX, VY1 = r.r1.EL_REF_VY, VZ1 = r.r1.EL_REF_VZ, r.r2.COOR_X9, r.r2.COOR_Y9, r.r2.COOR_Z9, r.r2.COOR_VH, VX2 = r.r3.EL_REF_VX, VY2 = r.r3.EL_REF_VY, VZ2 = r.r3.EL_REF_VZ });
            foreach (var JK1 in JK2)
            {
                // Here the size is the element's own OD times GPS, with no inch conversion.
                var topIN = JK1.EL_OD * GPS;
                Vector3D vx;
                // If the incoming element is mostly vertical or the next one runs mostly towards
                // negative Z, the reversed plan direction of the next element is used. E.g. VY1 =
                // 1 with next (0.6, 0, -0.8) gives (-0.6, 0, 0.8).
                if (Math.Abs(JK1.VY1) > 0.5 || JK1.VZ2 < -0.5)
                    vx = new Vector3D(-JK1.VX2, 0, -JK1.VZ2);
                else
                    vx = new Vector3D(JK1.VX1, 0, JK1.VZ1);
                // Bend labels pass a zero beam direction and true in the ninth argument, where the
                // first pass passes false.
                var n_3 = new NODE_3D(sPDF.sReport.NorthDir, JK1.NODE, JK1.COOR_X9 * GPS, JK1.COOR_Y9 * GPS, JK1.COOR_Z9 * GPS, topIN, vx, new Vector3D(0, 0, 0), true, heightforText, masterSReport.BendNodes, masterSReport, false, false);
                nODE_3Ds.Add(n_3);

                SortViewPort.Children.Add(n_3.T_V3D);
                if (n_3.T_V3D.LeaderLine != null) SortViewPort.Children.Add(n_3.T_V3D.LeaderLine);
            }
        }
    }
}
