/*
 * Builds the 3D labels shown in the sort viewport for each selected report: markers for restraint
 * nodes, markers for nodes at the end of bend elements, and annotations for MAX-case loads. Each
 * method first takes its previously built objects and leader lines out of both viewports and
 * clears its list, then rebuilds from every selected entry whose sReport is non-null. Coordinates
 * and diameters are scaled by EL_PRITERO.GPS before being passed on. New objects go only into
 * SortViewPort and are kept in nODE_3Ds or sLOADS_3Ds so the next call can remove them.
 */
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Extensions;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : Window
    {
        #region for 3d display
        private void Show_Node_Numbers_forSystemView()
        {

            // With nothing selected the method returns before clearing, so the markers already
            // shown stay in place.
            if (SelsPDFs.Count() == 0) return;
            var tt = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 240 : 6000;
            var ss = tt * EL_PRITERO.GPS;

            // Markers are taken out of both viewports, although this method itself adds them only
            // to SortViewPort.
            foreach (var nd in nODE_3Ds)
            {
                #region remove nodes
                MainViewPort.Children.Remove(nd.T_V3D);
                SortViewPort.Children.Remove(nd.T_V3D);
                if (nd.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(nd.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(nd.T_V3D.LeaderLine);
                }
                #endregion
            }
            // Clearing here keeps the list equal to what is on screen, which the removal loop
            // above relies on next time.
            nODE_3Ds.Clear();

            foreach (var sr in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                var rest = sr.RestNodes;
                var rigid = sr.BendNodes;
                var node0 = sr.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();
                // Keeps the rest nodes that are not bend nodes and have a coordinate row. The join
                // then turns each node back into its coordinate rows, so a node listed in several
                // rows gets one marker per row.
                var gr = rest.Where(r => !rigid.Contains(r) && node0.Contains(r)).Join(sr.CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r2);
                foreach (var r in gr)

                {
                    var od = 0.0;
                    // The outside diameter comes from the nominal size text. If the result is not
                    // numeric, od stays 0. In inch mode millimetres are divided by 25.4, for
                    // example 168.3 becomes about 6.63.
                    var s = StringExtensions.ODfromNPS(r.COOR_REF_PSIZEN.ToString());
                    if (s.IsNumeric())
                    {
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                            od = s.ToDouble() / 25.4;
                        else
                            od = s.ToDouble();
                    }

                    // Restraint markers get a zero direction vector and take their orientation
                    // value from COOR_VH.
                    Vector3D VXYZ = new Vector3D(0, 0, 0);
                    var z = new NODE_3D(sr.NorthDir, r.COOR_NODE, r.COOR_X9 * EL_PRITERO.GPS, r.COOR_Y9 * EL_PRITERO.GPS, r.COOR_Z9 * EL_PRITERO.GPS, od * EL_PRITERO.GPS, r.COOR_VH, VXYZ, false, 1, sr.BendNodes, sr,false,false);
                    nODE_3Ds.Add(z);
                    SortViewPort.Children.Add(z.T_V3D);
                    if (z.T_V3D.LeaderLine != null)
                        SortViewPort.Children.Add(z.T_V3D.LeaderLine);
                }

                // Pairs each bend element whose end node has coordinates with that node's
                // coordinate row and with every element starting at that node. The pairs are
                // ordered by element id, and a node with several outgoing elements yields several
                // markers.
                var dlgesD = sr.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && node0.Contains(r.EL_TO))
                    .Join(sr.CII_COOR_TBLs, r1 => r1.EL_TO, r2 => r2.COOR_NODE, (r1, r2) => (r1, r2))
                    .Join(sr.CII_EL_TBLs, r1 => r1.r1.EL_TO, r3 => r3.EL_FROM, (r1, r3) => (r1, r3)).OrderBy(r => r.r1.r1.EL_ID)
                    .Select(r => (NODE: r.r1.r1.EL_TO, EL_OD: r.r1.r1.EL_OD, VX1: r.r1.r1.EL_REF_VX, VY1: r.r1.r1.EL_REF_VY, VZ1: r.r1.r1.EL_REF_VZ,
                    COOR_X9: r.r1.r2.COOR_X9, COOR_Y9: r.r1.r2.COOR_Y9, COOR_Z9: r.r1.r2.COOR_Z9, COOR_VH: r.r1.r2.COOR_VH,
                     VX2: r.r3.EL_REF_VX, VY2: r.r3.EL_REF_VY, VZ2: r.r3.EL_REF_VZ));
                foreach (var dlgD in dlgesD)

                {
                    var od = dlgD.EL_OD;
                    Vector3D VXYZ;
                    // When the incoming element is mostly vertical (|VY1| > 0.5), the outgoing
                    // element's direction is negated and its Y dropped. For example VX2 = 0.6 and
                    // VZ2 = 0.8 give (-0.6, 0, -0.8). Otherwise the incoming element's X and Z are
                    // used.
                    if (Math.Abs(dlgD.VY1) > 0.5)
                    {
                        VXYZ = new Vector3D(-dlgD.VX2, 0, -dlgD.VZ2);
                    }
                    else
                    {
                        VXYZ = new Vector3D(dlgD.VX1, 0, dlgD.VZ1);
                    }
                    // Unlike the restraint call, the direction vector goes where COOR_VH went and
                    // the flag after the zero vector is true.
                    var z = new NODE_3D(NorthDir,dlgD.NODE, dlgD.COOR_X9 * EL_PRITERO.GPS, dlgD.COOR_Y9 * EL_PRITERO.GPS, dlgD.COOR_Z9 * EL_PRITERO.GPS, od * EL_PRITERO.GPS, VXYZ, new Vector3D(0, 0, 0), true, 1, sr.BendNodes, sr, false,false);
                    nODE_3Ds.Add(z);
                    SortViewPort.Children.Add(z.T_V3D);
                    if (z.T_V3D.LeaderLine != null)
                        SortViewPort.Children.Add(z.T_V3D.LeaderLine);

                }

            }
        }

        private void Show_Loads_Plot_forSystemView()
        {

            // Same early return as for node numbers: existing load labels stay when nothing is
            // selected.
            if (SelsPDFs.Count() == 0) return;
            foreach (var nd in sLOADS_3Ds)
            {
                #region remove nodes
                MainViewPort.Children.Remove(nd.T_V3D);
                SortViewPort.Children.Remove(nd.T_V3D);
                if (nd.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(nd.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(nd.T_V3D.LeaderLine);
                }
                #endregion
            }
            sLOADS_3Ds.Clear();


            var ss = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 240 : 6000) * EL_PRITERO.GPS;

            foreach (var sr in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                var node0 = sr.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();
                // Only rows of the "MAX" case whose node appears in the coordinate table get a
                // label.
                var crit_lds = sr.LOADS_TBLs.Where(r=>r.CASE=="MAX"
                &&node0.Contains(r.NODE)).ToList();


                foreach (var r in crit_lds)

                {

                    var od = 0.0 ;
                    // Here GPS is applied while computing od, so od is passed to SLOADS_3D
                    // unscaled afterwards.
                    var s = StringExtensions.ODfromNPS(r.COOR_TBL.COOR_REF_PSIZEN.ToString());
                    if (s.IsNumeric())
                    {
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                            od = s.ToDouble()/25.4 * EL_PRITERO.GPS ;
                        else
                            od = s.ToDouble() * EL_PRITERO.GPS;
                    }

                    // Zero components are left out and commas go only between entries. Values are
                    // rounded to whole numbers. Skewed loads show Fy plus the absolute axial and
                    // lateral values. For example FX = 0, FY = -1250.4 and FZ = 300 in N give "Fy=
                    // -1250N,Fz= 300N". If all components are zero the label stays empty.
                    var label = "";
                    if (r.IsSkewed)
                    {
                        if (r.FY.Abs() > 0) label += "Fy= " + r.FY.ToString("0") + r.FUNITS;
                        if (r.FA.Abs() > 0) label += (label == "" ? "" : ",") + "|Fa|= " + r.FA_ABS.ToString("0") + r.FUNITS;
                        if (r.FL.Abs() > 0) label += (label == "" ? "" : ",") + "|Fl|= " + r.FL_ABS.ToString("0") + r.FUNITS;
                    }
                    else
                    {
                        if (r.FX.Abs() > 0) label += "Fx= " + r.FX.ToString("0") + r.FUNITS;
                        if (r.FY.Abs() > 0) label += (label == "" ? "" : ",") + "Fy= " + r.FY.ToString("0") + r.FUNITS;
                        if (r.FZ.Abs() > 0) label += (label == "" ? "" : ",") + "Fz= " + r.FZ.ToString("0") + r.FUNITS;
                    }


                    Vector3D VXYZ = new Vector3D(0, 0, 0);
                    var dlg = new SLOADS_3D(r.COOR_TBL.COOR_NODE, r.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, r.COOR_TBL.COOR_Y9 * EL_PRITERO.GPS,
                        r.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS, od, r.COOR_TBL.COOR_VH, VXYZ, label, 1,sr,false);


                    // The list entry lets the next call remove this label and its leader line.
                    sLOADS_3Ds.Add(dlg);
                    SortViewPort.Children.Add(dlg.T_V3D);
                    if(dlg.T_V3D.LeaderLine != null)
                        SortViewPort.Children.Add(dlg.T_V3D.LeaderLine);
                }

            }
        }
        #endregion
    }
}
