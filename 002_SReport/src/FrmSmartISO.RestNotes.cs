/*
 * Builds the 3D restraint-note labels. It collects the nodes that may carry a note, reads the
 * input notes of masterSReport for those nodes and places each non-empty note at its node's scaled
 * coordinates. Labels from the previous call are removed from both viewports and rESTNOTE_3Ds is
 * cleared first, so repeated calls replace labels rather than stack them. New labels go to
 * SortViewPort only.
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
        private void Show_Rest_Notes_Plot(RalleTro.SPDF sPDF, double heightforText)
        {
            // With no report the method returns before the old labels are removed.
            if (sPDF.sReport == null) return;
            foreach (var r2 in rESTNOTE_3Ds)
            {
                SortViewPort.Children.Remove(r2.T_V3D);
                MainViewPort.Children.Remove(r2.T_V3D);
                if (r2.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Remove(r2.T_V3D.LeaderLine);
                    MainViewPort.Children.Remove(r2.T_V3D.LeaderLine);
                }
            }
            rESTNOTE_3Ds.Clear();
            // Nonzero restraint nodes and hanger nodes, merged without duplicates, are kept only
            // where the coordinate table has the node.
            var nODEs = (from r1 in sPDF.sReport.CII_REST_TBLs.Where(r => r.REST_NODE != 0).Select(r => r.REST_NODE).
                         Union(sPDF.sReport.L_HANGERS_TBLs.Select(r => r.NODE)).Distinct()
                         join r2 in sPDF.sReport.CII_COOR_TBLs on r1 equals r2.COOR_NODE
                         select r1).ToList();
            // Bend nodes 1 to 3 (zero is skipped), the report's bend nodes and its end nodes are
            // added without a coordinate check. Duplicates can enter the list, which only matters
            // to the Contains test below.
            foreach (var r10 in sPDF.sReport.CII_BEND_TBLs)
            {
                if (r10.BEND_NODE1 != 0) nODEs.Add(r10.BEND_NODE1);
                if (r10.BEND_NODE2 != 0) nODEs.Add(r10.BEND_NODE2);
                if (r10.BEND_NODE3 != 0) nODEs.Add(r10.BEND_NODE3);
            }
            nODEs.AddRange(sPDF.sReport.BendNodes);
            nODEs.AddRange(sPDF.sReport.EndNodes);

            // Notes and coordinates come from masterSReport rather than sPDF.sReport, limited to
            // input notes on the collected nodes.
            var data = from r1 in masterSReport.REST_NOTE_TBLs.Where(r => nODEs.Contains(r.REST_NODE) && r.IsInputNote)
                       join r2 in masterSReport.CII_COOR_TBLs on r1.REST_NODE equals r2.COOR_NODE
                       select new { r1.REST_NODE, r1.REST_MERGED_INPUTNOTE, r2.COOR_REF_PSIZEN, r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9, r2.COOR_VH };
            if (data != null)
                foreach (var r1 in data)
                {
                    var gr = 0.0;
                    var topIN = r1.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (topIN.IsNumeric())
                    {
                        // OD in mm is converted to inches for an inch model before scaling by
                        // GPS, e.g. 114.3 mm gives 4.5 * GPS.
                        if (UNIT_L == Unit_Ls.inch)
                            gr = topIN.ToDouble() / 25.4 * GPS;
                        else
                            gr = topIN.ToDouble() * GPS;
                    }
                    // Each comma becomes a line break, e.g. "A,B" shows as two lines; an empty
                    // note produces no label.
                    var text = r1.REST_MERGED_INPUTNOTE.Replace(",", "\r\n");
                    if (text != "")
                    {
                        // The seventh argument tells whether the node is one of the report's bend
                        // nodes.
                        var n_3 = new RESTNOTE_3D(text, r1.COOR_X9 * GPS, r1.COOR_Y9 * GPS, r1.COOR_Z9 * GPS, gr, new Vector3D(r1.COOR_VH.X, r1.COOR_VH.Y, r1.COOR_VH.Z), sPDF.sReport.BendNodes.Contains(r1.REST_NODE), heightforText, r1.REST_NODE, masterSReport);
                        rESTNOTE_3Ds.Add(n_3);

                        SortViewPort.Children.Add(n_3.T_V3D);
                        if (n_3.T_V3D.LeaderLine != null) SortViewPort.Children.Add(n_3.T_V3D.LeaderLine);
                    }
                }
        }

    }
}
