/*
 * Places an orange pointer at the pipe node of the comparison row picked in lstComparison, fills
 * the dimension list for that row, and can zoom the main view onto the pointer. The selection
 * handler matches the row's nodes to element tables and 3D elements, collects two coordinate rows
 * into dIM_CII_COOR_TBLs, and then builds meshNodePointer3D. ZoomSelectedComparisonItem reads the
 * pointer built there, so it does nothing until a row has been shown. chkShowWorking_Click adds or
 * removes the working model's visuals and, when asked, re-adds the reference model's visuals on
 * top.
 */
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace S_Gen
{
    public partial class FrmSGenPlot : Window
    {
        /// <summary>
        /// The pointer, the dimension list and the timer state are rebuilt on every selection
        /// change, so all three always follow the current row.
        /// </summary>
        private void lstComparison_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old pointer is removed from both viewports because it is added to SortViewPort
            // below, and this covers either parent.
            if (meshNodePointer3D != null)
            {
                MainViewPort.Children.Remove(meshNodePointer3D);
                SortViewPort.Children.Remove(meshNodePointer3D);
            }
            // With nothing selected, no new pointer is made and the timer is stopped, so the old
            // pointer is gone and not re-shown.
            if (lstComparison == null || lstComparison.SelectedItem == null)
            {
                timerforNodePointer.Stop();
                return;
            }
            var T_SEL = lstComparison.SelectedItem as CNG_POINT_TBL;
            // The row's element is found by trying, in order, an element ending at CNG_NODE2, one
            // starting there, and one ending at CNG_NODE2 + 1 or + 2; the first hit wins.
            var EL_TBL2 = T_SEL.CNG_CII_EL_TBLs.Where(r => r.EL_TO == T_SEL.CNG_NODE2).FirstOrDefault();
            bool isFixedPointer = false;
            bool isConnected = false;
            // isConnected is set only when the element found by EL_TO carries a bend reference
            // (EL_BENDAUX > 0); it later chooses the pointer direction.
            if (EL_TBL2 != null)
                if (EL_TBL2.EL_BENDAUX>0)
                    isConnected = true;
            // A match found by EL_FROM never sets isConnected, so such rows get the default upward
            // pointer.
            if (EL_TBL2 == null)
                EL_TBL2 = T_SEL.CNG_CII_EL_TBLs.Where(r => r.EL_FROM == T_SEL.CNG_NODE2).FirstOrDefault();
            if (EL_TBL2== null)
            {
                EL_TBL2 = T_SEL.CNG_CII_EL_TBLs.Where(r => r.EL_TO == T_SEL.CNG_NODE2 + 1
                    || r.EL_TO == T_SEL.CNG_NODE2 + 2).FirstOrDefault();
                if (EL_TBL2 != null)
                    if (EL_TBL2.EL_BENDAUX > 0)
                        isConnected = true;
            }
            // Rows whose layout notes say the elbow changed take the first branch, which pairs
            // coordinates across a bend; all other rows take the plain-node branch.
            if (T_SEL.CNG_NOTES_LAYOUT.Contains("Elbow changed"))
            {
                dIM_CII_COOR_TBLs.Clear();
                if (EL_TBL2 != null)
                {
                    // pT_TO stays at the origin when no 3D element matches EL_TBL2, so the
                    // nearest-element search below then measures from the origin.
                    Point3D pT_TO=new Point3D(0,0,0);
                    var el_3d_to=sGen_3D.EL_3Ds.Where(r => r.EL_TBL == EL_TBL2).FirstOrDefault();
                    if (el_3d_to != null)
                    {
                        dIM_EL_3D_To = el_3d_to;
                        pT_TO = dIM_EL_3D_To.PT_TO;
                    }
                    // Each pair holds the file and the ID one past a bend element, which is the
                    // element that follows that bend in the same file.
                    var EL_index = EL_3DMs.Where(r => r.EL_TBL.EL_BENDAUX > 0)
                          .Select(r => new { r.FILE_ID, ID = r.EL_ID + 1 });
                    if (EL_index.Count() > 0)
                    {
                        // Joining back on (FILE_ID, EL_ID) gives the elements that follow a bend,
                        // and the one whose start point is nearest the matched element's end is
                        // kept.
                        var el_pritero_from = EL_3DMs.Join(EL_index, 
                            r1 => new { r1.FILE_ID, ID = r1.EL_ID }, 
                            r2 => new { r2.FILE_ID, r2.ID }, 
                            (r1, r2) => new { r1, r2 })
                             .OrderBy(a => a.r1.PT_FROM.DistanceTo(pT_TO))
                             .Select(a => a.r1)
                        .FirstOrDefault();                       
                        if (el_pritero_from != null)
                        {
                            dIM_EL_PRITERO_From = el_pritero_from;
                            // Both coordinates are added only when the start node of the chosen
                            // element has a coordinate row, so the list then holds exactly two
                            // rows or none.
                            var cii_coor_tbl = sGen_CII.CII_COOR_TBLs.Where(r => r.COOR_NODE == el_pritero_from.EL_FROM).FirstOrDefault();
                            if(cii_coor_tbl != null)
                            {
                                dIM_CII_COOR_TBLs.Add(cii_coor_tbl);
                                dIM_CII_COOR_TBLs.Add(T_SEL.CNG_CII_COOR_TBL);
                            }
                        } 
                    }                    
                }
                else
                {
                    // With no matching element, the search falls back to a bend element that ends
                    // at CNG_NODE1, and that element's table becomes EL_TBL2 so drawing can go on.
                    var el_pritero = EL_3DMs.Where(r => r.EL_TBL.EL_BENDAUX > 0 && r.EL_TO == T_SEL.CNG_NODE1).FirstOrDefault();
                    if (el_pritero != null)
                    {
                        EL_TBL2 = el_pritero.EL_TBL;
                        dIM_EL_PRITERO_From = el_pritero;
                        var cii_coor_tbl_from = sGen_CII.CII_COOR_TBLs.Where(r => r.COOR_NODE == el_pritero.EL_TO).FirstOrDefault();
                        if (cii_coor_tbl_from != null)
                        {
                            // The 3D element whose end point lies closest to the bend's end pairs
                            // the CII node with a node of the 3D model; its coordinate comes from
                            // sGen_3D, not sGen_CII.
                            var el_3d_to = EL_3Ds
                                .OrderBy(r => r.PT_TO.DistanceTo(el_pritero.PT_TO)).FirstOrDefault();
                            if (el_3d_to != null)
                            {
                                var cii_coor_tbl = sGen_3D.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == el_3d_to.EL_TO);
                                if (cii_coor_tbl != null)
                                {
                                    dIM_CII_COOR_TBLs.Add(cii_coor_tbl_from);
                                    dIM_CII_COOR_TBLs.Add(cii_coor_tbl);
                                }
                            }
                                
                        }
                    }
                }

            }
            else
            {
                dIM_CII_COOR_TBLs.Clear();
                Point3D pT_TO = new Point3D(0, 0, 0);
                var el_3d_to = sGen_3D.EL_3Ds.Where(r => r.EL_TBL == EL_TBL2).FirstOrDefault();
                if (el_3d_to != null)
                {
                    dIM_EL_3D_To = el_3d_to;
                    pT_TO = dIM_EL_3D_To.PT_TO;
                }
                // Among elements leaving CNG_NODE1, the one with the largest outside diameter is
                // taken, so the main pipe wins over smaller branches at the same node.
                var el_pritero_from = EL_3DMs.Where(r => r.EL_FROM == T_SEL.CNG_NODE1).OrderByDescending(r => r.EL_TBL.EL_OD).FirstOrDefault();
                // The two fallbacks are skipped when CNG_NODE1 is 0.
                if (el_pritero_from == null && T_SEL.CNG_NODE1 != 0)
                {
                    el_pritero_from = EL_3DMs.Where(r => r.EL_TO == T_SEL.CNG_NODE1).OrderByDescending(r => r.EL_TBL.EL_OD).FirstOrDefault();
                }
                if(el_pritero_from == null && T_SEL.CNG_NODE1 != 0)
                {
                    // The last fallback finds a bend table listing CNG_NODE1 as any of its three
                    // nodes and maps it to the element whose EL_BENDAUX equals that BEND_ID.
                    el_pritero_from = sGen_CII.CII_BEND_TBLs.Where(r => r.BEND_NODE1 == T_SEL.CNG_NODE1 || r.BEND_NODE2 == T_SEL.CNG_NODE1 || r.BEND_NODE3 == T_SEL.CNG_NODE1)
                        .Join(EL_3DMs, r1 => r1.BEND_ID, r2 => r2.EL_TBL.EL_BENDAUX, (r1, r2) => r2).FirstOrDefault();
                }
                if (el_pritero_from != null)
                {
                    dIM_EL_PRITERO_From = el_pritero_from;
                    var cii_coor_tbl_from = sGen_CII.CII_COOR_TBLs.Where(r => r.COOR_NODE == T_SEL.CNG_NODE1).FirstOrDefault();
                    if (cii_coor_tbl_from != null)
                    {
                        dIM_CII_COOR_TBLs.Add(cii_coor_tbl_from);
                        // EL_TBL2 is taken from this element only when the node search found
                        // nothing, which lets rows without a NODE2 match still draw a pointer.
                        if (EL_TBL2 == null)
                        {
                            EL_TBL2 = el_pritero_from.EL_TBL;
                        }
                    }
                }
                else
                {
                    // When no element can be tied to CNG_NODE1, the element starting nearest pT_TO
                    // is used and its start node gives the first coordinate.
                    var el_pritero = EL_3DMs.OrderBy(r => r.PT_FROM.DistanceTo(pT_TO)).FirstOrDefault();
                    if (el_pritero != null)
                    {
                        dIM_EL_PRITERO_From = el_pritero;
                        var cii_coor_tbl_from = sGen_CII.CII_COOR_TBLs.Where(r => r.COOR_NODE == el_pritero.EL_FROM).FirstOrDefault();
                        if (cii_coor_tbl_from != null)
                        {
                            dIM_CII_COOR_TBLs.Add(cii_coor_tbl_from);
                        }
                    }
                }
                // The selected row's own coordinate is always the last entry in this branch, even
                // when no first coordinate was found.
                dIM_CII_COOR_TBLs.Add(T_SEL.CNG_CII_COOR_TBL);
            }
            // Without an element table there is no diameter to size the pointer, so no pointer is
            // drawn; the dimension list filled above is kept and the timer is left as it was.
            if (EL_TBL2 == null)
                return;
            double textPoint = 0;
            Point3D pointFrom, pointTo;
            if (T_SEL.CNG_CII_COOR_TBL.COOR_VH.Length != 0)
            {
                if (!isFixedPointer)
                {
                    // The pointer shaft length is twice the plot unit length for this diameter,
                    // scaled by the text size option.
                    textPoint = 2 *
                    EL_PRITERO.GetUnitLengthonPlot(
                        EL_TBL2.EL_OD, 1) * RalleTro.Extensions.ViewOptions.TxtGPS;
                    Vector3D unitVector;                    
                    // Bend elements point along their reference vector; all other rows point
                    // straight up along +Y.
                    if(isConnected)
                        unitVector =  new Vector3D(EL_TBL2.EL_REF_VX, EL_TBL2.EL_REF_VY, EL_TBL2.EL_REF_VZ);
                    else
                        unitVector = new Vector3D(0, 1, 0);
                    // The shaft starts at radius plus shaft length from the node and ends on the
                    // pipe surface at radius OD/2. For example, OD 100, shaft 50 and direction
                    // (0,1,0) give a start at Y9 + 100 and a tip at Y9 + 50.
                    pointFrom = new Point3D(
                       T_SEL.CNG_CII_COOR_TBL.COOR_X9 + (EL_TBL2.EL_OD * 0.5 + textPoint) * unitVector.X,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Y9 + (EL_TBL2.EL_OD * 0.5 + textPoint) * unitVector.Y,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Z9 + (EL_TBL2.EL_OD * 0.5 + textPoint) * unitVector.Z);
                    pointTo = new Point3D(
                       T_SEL.CNG_CII_COOR_TBL.COOR_X9 + (EL_TBL2.EL_OD * 0.5) * unitVector.X,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Y9 + (EL_TBL2.EL_OD * 0.5) * unitVector.Y,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Z9 + (EL_TBL2.EL_OD * 0.5) * unitVector.Z);
                }
                else
                {
                    textPoint = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 24 : 24 * 25.4;
                    pointFrom = new Point3D(
                       T_SEL.CNG_CII_COOR_TBL.COOR_X9,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Y9 + textPoint,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Z9);
                    pointTo = new Point3D(
                       T_SEL.CNG_CII_COOR_TBL.COOR_X9,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Y9,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Z9);
                }
            }
            else
            {
                if (!isFixedPointer)
                {
                    textPoint = 2 *
                    EL_PRITERO.GetUnitLengthonPlot(
                        EL_TBL2.EL_OD, 1) * RalleTro.Extensions.ViewOptions.TxtGPS;
                    // An empty COOR_VH places the pointer diagonally in the X-Z plane, with 0.707
                    // taken as 1/√2 for 45°. For example, OD 100 and shaft 50 give a tip at
                    // (-35.35, 0, +35.35) from the node and a start at (-70.7, 0, +70.7).
                    pointFrom = new Point3D(
                       T_SEL.CNG_CII_COOR_TBL.COOR_X9 - EL_TBL2.EL_OD * 0.5 * .707 - textPoint * .707,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Y9,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Z9 + EL_TBL2.EL_OD * 0.5 * .707 + textPoint * .707);
                    pointTo = new Point3D(
                       T_SEL.CNG_CII_COOR_TBL.COOR_X9 - EL_TBL2.EL_OD * 0.5 * .707,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Y9,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Z9 + EL_TBL2.EL_OD * 0.5 * .707);
                }
                else
                {
                    textPoint = EL_PRITERO.UNIT_L == Unit_Ls.m ? 200 : 8;                   
                    pointFrom = new Point3D(
                      T_SEL.CNG_CII_COOR_TBL.COOR_X9 - textPoint,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Y9,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Z);
                    pointTo = new Point3D(
                       T_SEL.CNG_CII_COOR_TBL.COOR_X9,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Y9,
                       T_SEL.CNG_CII_COOR_TBL.COOR_Z);
                }
            }
            // Both points are scaled by GPS so they are in the same space as the plotted model.
            pointFrom = pointFrom.Multiply(EL_PRITERO.GPS);
            pointTo = pointTo.Multiply(EL_PRITERO.GPS);
            // Point2 is the tip on the pipe surface, and ZoomSelectedComparisonItem centres on it.
            meshNodePointer3D = new MeshNodePointer3D { Point1 = pointFrom, Point2 = pointTo, Fill = Brushes.Orange };
            SortViewPort.Children.Add(meshNodePointer3D);
            timerforNodePointer.Start();
            var dd = timerforNodePointer.Interval;
            // Show_Dim runs after dIM_CII_COOR_TBLs and dIM_EL_PRITERO_From have been filled
            // above.
            Show_Dim(true);
            if (chkAutoZoom.IsChecked.GetValueOrDefault())
            {
                ZoomSelectedComparisonItem();
            }
        }
        public void ZoomSelectedComparisonItem()
        {
            if (meshNodePointer3D == null)
                return;
            double minX, minY, minZ, maxX, maxY, maxZ;
            // The half-size of the box is 1500 in model units, or 1500/25.4 when lengths are in
            // inches, then scaled by GPS. For example, with GPS 1 in inches it is about 59.06.
            double offe = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1500 / 25.4 : 1500) * EL_PRITERO.GPS;
            minX = meshNodePointer3D.Point2.X - offe;
            maxX = meshNodePointer3D.Point2.X + offe;
            minY = meshNodePointer3D.Point2.Y - offe;
            maxY = meshNodePointer3D.Point2.Y + offe;
            minZ = meshNodePointer3D.Point2.Z - offe;
            maxZ = meshNodePointer3D.Point2.Z + offe;
            // The box is centred on Point2, so lookPoint works out to the pointer tip itself.
            Point3D lookPoint = new Point3D(0.5 * (minX + maxX), 0.5 * (minY + maxY), 0.5 * (minZ + maxZ));             

            // The current look direction is kept so the zoom only moves the camera closer and does
            // not turn the view.
            Vector3D unitVector = MainViewPort.CameraController.CameraLookDirection;
            unitVector.Normalize();

            Point3D camerPosition = new Point3D();
            // The span of the up axis (Z when Z-up, otherwise Y) is doubled before the box size is
            // measured, which gives extra vertical room.
            double dis = EL_PRITERO.IsZUp ? MyFunctions.Dis(minX, minY, 2 * minZ, maxX, maxY, 2 * maxZ) :
                MyFunctions.Dis(minX, 2 * minY, minZ, maxX, 2 * maxY, maxZ);
            // The camera distance never drops below 10000, or 10000/25.4 for units other than m,
            // times GPS, so small boxes do not zoom in too far.
            double camDis = Math.Max(dis, 10000 * (EL_PRITERO.UNIT_L == Unit_Ls.m ? 1 : 1 / 25.4) *  EL_PRITERO.GPS);
            // The camera is placed camDis back from lookPoint, against the look direction.
            camerPosition.X = lookPoint.X - unitVector.X * camDis;
            camerPosition.Y = lookPoint.Y - unitVector.Y * camDis;
            camerPosition.Z = lookPoint.Z - unitVector.Z * camDis;

            // The orthographic width is set to 1.1 × camDis, so the visible width follows the
            // distance with a 10% margin.
            MainViewPort.Orthographic = true;

            (MainViewPort.Camera as OrthographicCamera).Width = camDis * 1.1;

            // The look vector has length camDis so it ends at lookPoint; the up vector follows
            // IsZUp, and the change is animated over 500 ms.
            MainViewPort.SetView(
                        camerPosition,
                        new Vector3D(unitVector.X * camDis, unitVector.Y * camDis, unitVector.Z * camDis),
                        EL_PRITERO.IsZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0), 500);
        }
        private void lstComparison_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        { }
        /// <summary>
        /// Ticking the box zooms at once onto the pointer already shown; unticking leaves the view
        /// as it is.
        /// </summary>
        private void chkAutoZoom_Click(object sender, RoutedEventArgs e)
        {
            if (chkAutoZoom.IsChecked.Value)
            {
                if (lstComparison.SelectedItem != null)
                    if (meshNodePointer3D != null)
                    {
                        ZoomSelectedComparisonItem();
                    }
            }
        }
        public void chkShowWorking_Click(object sender, RoutedEventArgs e)
        {
            // In 3D mode sGen_3D is the working model and sGen_CII the reference; in the CII modes
            // the two roles are swapped.
            switch(frmSGen.SGenRunMode)
            {
                case SGenRunModes.RunType3D:
                    if(chkShowWorking.IsChecked.GetValueOrDefault())
                    {
                        ShowPlot_SGen3D(frmSGen.SGenRunMode);
                        // The reference overlay is re-added only when it is enabled and the CII
                        // model has elements.
                        if(chkShowReference.IsChecked.GetValueOrDefault())
                        if(sGen_CII!=null)
                            if(sGen_CII.EL_3DMs.Count>0)
                        {
                            // Each visual is removed before it is added, so a visual already in
                            // the viewport is not added twice and ends up drawn after the working
                            // plot.
                            foreach(var el in sGen_CII.EL_3DMs)
                            {
                                MainViewPort.Children.Remove(el.V3D);
                                MainViewPort.Children.Add(el.V3D);
                            }
                            foreach (var el in sGen_CII.SUPP_3DMs)
                            {
                                foreach(var e1 in el.V3Ds)
                                {
                                    MainViewPort.Children.Remove(e1);
                                    MainViewPort.Children.Add(e1);
                                }
                                
                            }
                        }
                    }
                    else
                    {
                        // Unticking removes only the working model's element and support visuals;
                        // reference visuals stay.
                        foreach (var el in sGen_3D.EL_3Ds)
                        {                            
                            MainViewPort.Children.Remove(el.V3D);                            
                        }
                        foreach (var el in sGen_3D.SUPP_3Ds)
                        {
                            foreach (var e1 in el.V3Ds)
                            {
                                MainViewPort.Children.Remove(e1);                                
                            }

                        }
                    }                    
                    break;
                case SGenRunModes.RunTypeCII:
                case SGenRunModes.RunTypeCIIOld:
                    if (chkShowWorking.IsChecked.GetValueOrDefault())
                    {
                        ShowPlot_SGenCII(frmSGen.SGenRunMode);
                        // Only the older CII run mode puts the 3D reference back over the CII
                        // plot.
                        if (frmSGen.SGenRunMode == SGenRunModes.RunTypeCIIOld)
                            if (chkShowReference.IsChecked.GetValueOrDefault())
                                if (sGen_3D != null)
                                    if (sGen_3D.EL_3Ds.Count() > 0)
                        {
                            foreach (var el in sGen_3D.EL_3Ds)
                            {
                                MainViewPort.Children.Remove(el.V3D);
                                MainViewPort.Children.Add(el.V3D);
                            }
                            foreach (var el in sGen_3D.SUPP_3Ds)
                            {
                                foreach (var e1 in el.V3Ds)
                                {
                                    MainViewPort.Children.Remove(e1);
                                    MainViewPort.Children.Add(e1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Unticking in the CII modes removes sGen_CII's visuals, which here are
                        // the working model.
                        foreach (var el in sGen_CII.EL_3DMs)
                        {                            
                            MainViewPort.Children.Remove(el.V3D);                            
                        }
                        foreach (var el in sGen_CII.SUPP_3DMs)
                        {
                            foreach (var e1 in el.V3Ds)
                            {
                                MainViewPort.Children.Remove(e1);                                
                            }

                        }
                    }                    
                    break;                
            }

        }
    }
}
