/*
 * Rebuilds the 3D node markers for one report page. It first removes every marker left from the
 * previous call from both viewports. It then adds a marker for each rest and end node, sized from
 * the pipe OD and pointed toward the nearest beam in plan. When the page has at most ten such
 * nodes, it also adds markers at bends that touch none of those nodes. Coordinates are scaled by
 * EL_PRITERO.GPS, and new markers go only into SortViewPort and nODE_3Ds, so the next call can
 * remove them.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Media3D;

namespace S_Report
{
    public partial class FrmSmartISO : Window
    {
        private void Show_Details(SPDF sPDF, double heightforText)
        {
            // The method returns before clearing, so the previous markers stay on screen when the
            // page has no report.
            if (sPDF.sReport == null) return;
            // Each marker is removed from both viewports because it may sit in either one.
            foreach (NODE_3D y in nODE_3Ds)
            {
                SortViewPort.Children.Remove(y.T_V3D);
                MainViewPort.Children.Remove(y.T_V3D);
                if (y.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Remove(y.T_V3D.LeaderLine);
                    MainViewPort.Children.Remove(y.T_V3D.LeaderLine);
                }
            }
            nODE_3Ds.Clear();

            // This is the beam search radius, in the current length unit: 240 for inches,
            // otherwise 6000, later scaled by GPS.
            double len1 = Unit_L == Unit_Ls.inch ? 240 : 6000;

            List<int> restNODEs = sPDF.sReport.RestNodes.Union(sPDF.sReport.EndNodes).Distinct().ToList();
            List<int> BendNodes = new List<int>();
            // Bend markers are drawn only for small pages; with 12 rest/end nodes, BendNodes stays
            // empty and the method returns at the bend check.
            if (restNODEs.Count()<=10) BendNodes = sPDF.sReport.BendNodes;

            // Only nodes that have a coordinate row get a marker.
            var restCoors = restNODEs.Join(sPDF.sReport.CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r2);

            foreach (var r1 in restCoors)
            {
                double od1 = 0;
                string odText = r1.COOR_REF_PSIZEN.ToString().ODfromNPS();
                Vector3D dir1 = new Vector3D(r1.COOR_VH.X, r1.COOR_VH.Y, r1.COOR_VH.Z);
                // For an end node, when the first element touching it has a different OD than the
                // coordinate row, that element's size and horizontal direction are used instead.
                if (sPDF.sReport.EndNodes.Contains(r1.COOR_NODE))
                {
                    var el = sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_FROM == r1.COOR_NODE || r.EL_TO == r1.COOR_NODE).FirstOrDefault();
                    if (el != null && el.EL_REF_PSIZE.PSize_NPS().ODfromNPS() != odText)
                    {
                        odText = el.EL_REF_PSIZE.PSize_NPS().ODfromNPS();
                        dir1 = new Vector3D(el.EL_REF_VX, 0, el.EL_REF_VZ);
                        // Normalizing a zero-length vector would give NaN components, so it is
                        // skipped.
                        if (dir1.Length != 0) dir1.Normalize();
                    }
                }
                // od1 stays 0 when the OD text is not numeric; when units are inches, the value is
                // divided by 25.4.
                if (odText.IsNumeric()) od1 = odText.ToDouble() * EL_PRITERO.GPS / (Unit_L == Unit_Ls.inch ? 25.4 : 1);

                // Picks the beam whose PT1 is closest in plan (Y ignored) and lies within len1
                // scaled by GPS.
                var beam = colBEAM_3Ds.Where(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1.COOR_X9 * EL_PRITERO.GPS, 0, r1.COOR_Z9 * EL_PRITERO.GPS) < len1 * EL_PRITERO.GPS)
                    .OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1.COOR_X9 * EL_PRITERO.GPS, 0, r1.COOR_Z9 * EL_PRITERO.GPS))
                    .FirstOrDefault();
                // Stays a zero vector when no beam lies within range.
                Vector3D toBeam = new Vector3D(0, 0, 0);
                if (beam != null)
                {
                    toBeam = new Vector3D(beam.PT1.X - r1.COOR_X9 * EL_PRITERO.GPS, 0, beam.PT1.Z - r1.COOR_Z9 * EL_PRITERO.GPS);
                    toBeam.Normalize();
                }

                var v1 = new NODE_3D(sPDF.sReport.NorthDir, r1.COOR_NODE, r1.COOR_X9 * EL_PRITERO.GPS, r1.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_Z9 * EL_PRITERO.GPS, od1, dir1, toBeam, false, heightforText, masterSReport.BendNodes, masterSReport, false, false);
                nODE_3Ds.Add(v1);
                SortViewPort.Children.Add(v1.T_V3D);
                if (v1.T_V3D.LeaderLine != null) SortViewPort.Children.Add(v1.T_V3D.LeaderLine);
            }
            if (BendNodes.Count() == 0) return;

            // Bends that have any node among the rest/end nodes are excluded, since those nodes
            // already carry a marker.
            List<int> bendIDswithSupport = sPDF.sReport.CII_BEND_TBLs.Where(r => (restNODEs.Contains(r.BEND_REF_NODE) || restNODEs.Contains(r.BEND_NODE1) || restNODEs.Contains(r.BEND_NODE2) || restNODEs.Contains(r.BEND_NODE3))).Select(r => r.BEND_ID).ToList();
            // Pairs each bend element with the coordinate at its EL_TO and with the element
            // starting there, giving incoming and outgoing directions.
            var dd = sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && !bendIDswithSupport.Contains(r.EL_BENDAUX))
                .Join(sPDF.sReport.CII_COOR_TBLs, r1 => r1.EL_TO, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
                .Join(sPDF.sReport.CII_EL_TBLs, a => a.r1.EL_TO, r3 => r3.EL_FROM, (a, r3) => new { a, r3 })
                .OrderBy(a => a.a.r1.EL_ID)
                .Select(a => new { NODE = a.a.r1.EL_TO, a.a.r1.EL_OD, VX1 = a.a.r1.EL_REF_VX, VY1 = a.a.r1.EL_REF_VY, VZ1 = a.a.r1.EL_REF_VZ, a.a.r2.COOR_X9, a.a.r2.COOR_Y9, a.a.r2.COOR_Z9, a.a.r2.COOR_VH, VX2 = a.r3.EL_REF_VX, VY2 = a.r3.EL_REF_VY, VZ2 = a.r3.EL_REF_VZ });
            foreach(var gmt in dd)
            {
                double od1 = gmt.EL_OD * EL_PRITERO.GPS;
                
                Vector3D dir1;
                // If the incoming element is mostly vertical, the reversed outgoing direction is
                // used, flattened to the horizontal plane.
                if (Math.Abs(gmt.VY1) > 0.5f)
                {
                    dir1 = new Vector3D(-gmt.VX2, 0,-gmt.VZ2);
                }
                else
                {
                    dir1 = new Vector3D(gmt.VX1, 0, gmt.VZ1);
                }
                
                var v1 = new NODE_3D(sPDF.sReport.NorthDir, gmt.NODE, gmt.COOR_X9 * EL_PRITERO.GPS, gmt.COOR_Y9 * EL_PRITERO.GPS, gmt.COOR_Z9 * EL_PRITERO.GPS, od1, dir1, new Vector3D(0, 0, 0), true, heightforText, masterSReport.BendNodes, masterSReport, false, false);
                nODE_3Ds.Add(v1);
                SortViewPort.Children.Add(v1.T_V3D);
                if (v1.T_V3D.LeaderLine != null) SortViewPort.Children.Add(v1.T_V3D.LeaderLine);

            }
        }
    }
}
