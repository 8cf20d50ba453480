/*
 * Handles the plot window's context-menu actions and the drawing of supports. Select-by-line
 * merges the selected element and support IDs. When exactly one ID results, it selects every
 * element that shares that element's reference line number, in both the model and the list.
 * Show_Supports rebuilds the support meshes from sReport and, in review mode, carries the colours
 * over from the previous models by node before adding them to SortViewPort. The bends-shift action
 * puts the lines of each SPDF that has a sGenM into SortViewPort, building them only when they are
 * empty. It then starts a new ShiftStressModel, which gets an elbow solid when a single bend
 * element is selected.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using RalleTro.Tools;
using RalleTro;
using RalleTro.Extensions;

namespace S_Report
{
    public partial class FrmSReportPlotView : Window
    {
        private void cmforMainViewPort_Selection_LineNO_Click(object sender, RoutedEventArgs e)
        {
            List<int> eL_IDs = new List<int>();
            // Element and support selections are merged and made distinct, so a support carrying
            // the same EL_ID as a selected element counts once: element 12 plus its support 12
            // gives one ID, and the line selection still runs.
            eL_IDs = this.sReport.EL_3DMs.Where(r => r.IsSelected == true).Select(r => r.EL_ID).ToList();
            eL_IDs.AddRange(this.sReport.SUPP_3DMs.Where(r => r.IsSelected == true).Select(r => r.EL_ID).ToList());
            eL_IDs = eL_IDs.Distinct().ToList();
            if (eL_IDs.Count() == 1)
            {
                // First throws if no CII_EL_TBLs row has this EL_ID.
                var tmp = this.sReport.CII_EL_TBLs.Where(r => r.EL_ID == eL_IDs[0]).First();
                // These line-number values are refused with a warning, and no selection changes.
                if ( tmp.EL_REF_LINENO == "_" 
                   || tmp.EL_REF_LINENO == "UNKNOWN"
                   || tmp.EL_REF_LINENO.InStr( ",")> 0
                    )
                {
                    System.Windows.MessageBox.Show(tmp.EL_REF_LINENO + " is not valid line number.", "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // Matches the 3D models' LINE_NO against the table row's EL_REF_LINENO. Each match
                // is also added to LstEL's selection so the list follows the view, and earlier
                // selections are kept, not cleared.
                foreach (EL_PRITERO el_pritero in this.sReport.EL_3DMs.Where(r => r.LINE_NO == tmp.EL_REF_LINENO))
                {
                    el_pritero.IsSelected = true;
                    LstEL.SelectedItems.Add(el_pritero);
                }
            }
        }

        private void cmforMainViewPort_CreateSmartISOBatchperSelected_Click(object sender, RoutedEventArgs e)
        {
            frmSReport.mnuCreateSmartISOBatchperSelected_Click(null, null);
        }

        private void cmforMainViewPort_CameraReset_Click(object sender, RoutedEventArgs e)
        {
            // Looks from the origin along (-1,-1,-1) with Y up and no animation time, then ZoomAll
            // fits the model into view.
            this.MainViewPort.SetView(new Point3D(0, 0, 0), new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            this.ZoomAll(1);
        }

        private void cmforMainViewPort_ReCenter_Click(object sender, RoutedEventArgs e)
        {
            PlotTools.CameraResetforCursorPosition(this.MainViewPort, this.sReport.CII_COOR_TBLs);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.grpLine.Visibility = Visibility.Collapsed;
        }



        private void Show_Supports()
        {
            // Without a report there are no supports to rebuild.
            if (this.sReport == null) return;
            foreach (SUPP_PRITERO sselEL in this.sReport.SUPP_3DMs)
            {
                foreach (MeshSupport3D vv in sselEL.V3Ds)
                {
                    // Old meshes leave both viewports before Create_Supports3D_sReport runs, so
                    // repeated calls don't leave stale copies on screen.
                    this.MainViewPort.Children.Remove(vv);
                    this.SortViewPort.Children.Remove(vv);
                }
            }
            // A separate list keeps the previous support objects, so their review colours can be
            // looked up by NODE after sReport.SUPP_3DMs is rebuilt.
            List<SUPP_PRITERO> SUPP_3DMs = new List<SUPP_PRITERO>();
            SUPP_3DMs.AddRange(sReport.SUPP_3DMs);
            PlotTools.Create_Supports3D_sReport(this.sReport, true, false);
            foreach (SUPP_PRITERO item in this.sReport.SUPP_3DMs)
            {

                if (isReviewOn == true)
                {
                    SUPP_PRITERO Rgb = SUPP_3DMs.FirstOrDefault(r => r.NODE == item.NODE);
                    if (Rgb != null)
                    {
                        item.RColor = Rgb.RColor;
                    }
                }
                foreach (MeshSupport3D L3DD in item.V3Ds)
                {
                    // The fill is overridden only in review mode and only when a colour was
                    // carried over; otherwise the mesh keeps the fill it was created with.
                    if(isReviewOn == true && item.RColor != null)
                    {
                        L3DD.Fill = item.RColor;
                    }
                    this.SortViewPort.Children.Add(L3DD);
                }
            }
            Show_Supports_sGenM_Update(MainViewPort, SortViewPort, 1);

            // Node labels are redrawn after the supports when the view options ask for them.
            if ( this.ViewOptions.IsShowNode == true) {
                Show_Node_Numbers();
            }

        }
        
        private void cmforMainViewPort_BendsShift_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless at least one SPDF has a sGenM.
            if (this.sPDFs.Where(r => r.sGenM != null).Count() == 0) return;
            // Takes the lines of these elements and supports out of both views.
            void RemoveFromViews(List<EL_PRITERO> eLs, List<SUPP_PRITERO> sUPPs)
            {
                foreach (EL_PRITERO sselEL in eLs)
                {
                    this.MainViewPort.Children.Remove(sselEL.L3D);
                    this.SortViewPort.Children.Remove(sselEL.L3D);
                }
                foreach (SUPP_PRITERO ssel in sUPPs)
                {
                    foreach(LinesVisual3D grp in ssel.L3Ds)
                    {
                        this.MainViewPort.Children.Remove(grp);
                        this.SortViewPort.Children.Remove(grp);
                    }
                }
            }
            // Lines of the current sPDF's models and of the previous click's lists are removed
            // first, so repeated clicks don't stack duplicate lines in the views.
            if (this.sPDF != null && sPDF.sGenM != null) RemoveFromViews(this.sPDF.sGenM.EL_3DMs, sPDF.sGenM.SUPP_3DMs);
            // The models of an earlier click leave the views too; both lists are set together.
            if (this.eL_3DMs_sGenMs != null) RemoveFromViews(this.eL_3DMs_sGenMs, this.sUPP_3DMs_sGenMs);

            this.eL_3DMs_sGenMs = new List<EL_PRITERO>();
            this.sUPP_3DMs_sGenMs = new List<SUPP_PRITERO>();
            foreach (SPDF item in this.sPDFs.Where(r => r.sGenM != null))
            {
                // Models are built only when the list is empty, so later clicks reuse those
                // already created.
                if (item.sGenM.EL_3DMs.Count() == 0)
                {
                    RalleTro.PlotTools.Create_Elements3D_sGenM(item, item.IsLatest, item.IsStressed, 1, this.sReport.COOR_UNIT_L, this.sReport.REF_FILES_TBLs);
                    RalleTro.PlotTools.Create_Supports3D_sGenM(item.sGenM, item, item.IsLatest, item.IsStressed);
                }
                this.eL_3DMs_sGenMs.AddRange(item.sGenM.EL_3DMs);
                this.sUPP_3DMs_sGenMs.AddRange(item.sGenM.SUPP_3DMs);
            }

            foreach (EL_PRITERO el_pritero in this.eL_3DMs_sGenMs)
            {
                this.SortViewPort.Children.Add(el_pritero.L3D);
            }
            foreach (SUPP_PRITERO el_pritero in this.sUPP_3DMs_sGenMs)
            {
                foreach (var el_pritero2 in el_pritero.L3Ds)
                {
                    this.SortViewPort.Children.Add(el_pritero2);
                }
            }

            // The query is deferred and is run again by Count and each First call.
            var ssE = from r1 in this.sReport.EL_3DMs where r1.IsSelected == true select r1;

            // The elbow solid is added only for exactly one selected element with EL_BENDAUX above
            // zero. It is filled orange in SortViewPort; any other selection gets a plain
            // ShiftStressModel.
            if (ssE.Count() == 1 && ssE.First().EL_TBL.EL_BENDAUX > 0)
            {
                // The table row is captured before deselecting, since after IsSelected is set to
                // false the deferred query no longer finds this element.
                var cii = ssE.First().EL_TBL;
                ssE.First().IsSelected = false;
                this.shiftStressModel = new ShiftStressModel();
                this.shiftStressModel.EL_Bend1 = RalleTro.PlotTools.Get_Elements3D_SolidElbows(cii, this.sReport.CII_EL_TBLs, this.sReport.CII_COOR_TBLs, this.sReport.CII_BEND_TBLs);

                this.SortViewPort.Children.Add(this.shiftStressModel.EL_Bend1.V3D);
                this.shiftStressModel.EL_Bend1.V3D.Fill = System.Windows.Media.Brushes.Orange;
                this.shiftStressModel.ShowMessage(2);
            }
            else
            {
                this.shiftStressModel = new ShiftStressModel();
                this.shiftStressModel.ShowMessage(1);
            }
        }
      
      
    }
}
