/*
 * Handles mouse and toggle events of the merged plot window. On left-button release it writes a
 * moved 3D text label back into the report's relocation list. Switching the view option re-plots
 * when the projection changed and then resets the camera and zoom. A hit-test helper returns the
 * mesh under a point, and the full-screen toggle either moves the PDF preview to its own window or
 * reloads it inline. The relocation step reads the static SelectedText and the sReport_TEXT_RELO
 * field and clears both afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Data.SQLite;
using PdfSharp.Pdf.IO;
using System.Windows.Threading;
using HelixToolkit.Wpf;
using RalleTro.Tools;
using RalleTro.Steel;
using Rectangle = System.Windows.Shapes.Rectangle;
using RalleTro;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        private void MainViewPort_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A text edit is committed only when both a selected text and a target report are set.
            if (RalleTro.Tools.TEXT_RELO_TBL.SelectedText != null && sReport_TEXT_RELO != null)
            {
                RalleTro.Tools.TEXT_RELO_TBL TEXT_RELO_TBL;
                // If the list already has a matching entry, only its manual position and
                // directions are overwritten. Otherwise a new entry is appended, built from the
                // selected text's type, text, original and current positions, node, coordinates
                // and directions.
                if (RalleTro.Tools.TEXT_RELO_TBL.IsExisting(sReport_TEXT_RELO.TEXT_RELO_TBLs, RalleTro.Tools.TEXT_RELO_TBL.SelectedText, out TEXT_RELO_TBL))
                {
                    TEXT_RELO_TBL.Position_Manual = new Point3D(RalleTro.Tools.TEXT_RELO_TBL.SelectedText.Position.X,
                                                                RalleTro.Tools.TEXT_RELO_TBL.SelectedText.Position.Y,
                                                                RalleTro.Tools.TEXT_RELO_TBL.SelectedText.Position.Z);

                    TEXT_RELO_TBL.TextDirection_Manual = RalleTro.Tools.TEXT_RELO_TBL.SelectedText.TextDirection;                  
                    TEXT_RELO_TBL.UpDirection_Manual = RalleTro.Tools.TEXT_RELO_TBL.SelectedText.UpDirection;
                }
                else
                {
                    sReport_TEXT_RELO.TEXT_RELO_TBLs.Add(new RalleTro.Tools.TEXT_RELO_TBL(sReport_TEXT_RELO.JOBNAME, true, RalleTro.Tools.TEXT_RELO_TBL.SelectedText.Text_3D_Type,
                                            RalleTro.Tools.TEXT_RELO_TBL.SelectedText.Text,
                                            RalleTro.Tools.TEXT_RELO_TBL.SelectedText.PositionOrg, RalleTro.Tools.TEXT_RELO_TBL.SelectedText.Position,
                                            RalleTro.Tools.TEXT_RELO_TBL.SelectedText.Node, RalleTro.Tools.TEXT_RELO_TBL.SelectedText.CoordsRef,
                                            RalleTro.Tools.TEXT_RELO_TBL.SelectedText.CoordsCenter, RalleTro.Tools.TEXT_RELO_TBL.SelectedText.TextDirection, RalleTro.Tools.TEXT_RELO_TBL.SelectedText.UpDirection));
                }

                // Clearing the selection and the report here means a later mouse-up without a new
                // selection changes nothing.
                RalleTro.Tools.TEXT_RELO_TBL.SelectedText.IsSelected = false;
                RalleTro.Tools.TEXT_RELO_TBL.SelectedText = null;
                sReport_TEXT_RELO = null;
            }
        }

        private void optISOView_Click(object sender, RoutedEventArgs e)
        {
            // The view name comes from the radio options, with SECTION as the fallback when
            // neither ISO nor PLAN is checked.
            string view = "";
            if (optISOView.IsChecked.Value)
                view = "ISO";
            else if (optPlanView.IsChecked.Value)
                view = "PLAN";
            else
                view = "SECTION";

            double UNIT_L_Mlt = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 25.4 : 1;

            // Tag holds the name of the last plotted view, so re-plotting happens only when the
            // option actually changed; the new name is stored at the end of the handler.
            if (optISOView.Tag.ToString() != view)
            {
                lblStatus.Text = "Plotting per new option...";
                ShowPlot_forZoneView();
                pbProgress.Value = 0;
                lblStatus.Text = "Plotting completed.";
            }

            //Retain view camera setup              
            if (optISOView.IsChecked.Value)
            {
                this.MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            }
            else if (optPlanView.IsChecked.Value)
            {
                // Plan view looks almost straight down (Y component -100), tilted by the reference
                // direction's X and Z. The small Z in the up vector keeps it from being exactly
                // parallel to the look direction when those are zero.
                this.MainViewPort.SetView(MainViewPort.Camera.Position,
                                        new Vector3D(-moduleDefineTable.RefVdir.X,-100, -moduleDefineTable.RefVdir.Z),
                                        new Vector3D(0, 1, 0.001), 0);
      
            }
            else
            {
                this.MainViewPort.SetView(MainViewPort.Camera.Position, moduleDefineTable.MainVDir, new Vector3D(0, 1, 0), 0);
            }

            // With content loaded, the zoom fits the stored extent scaled by GPS. With nothing
            // loaded, it fits a fixed cube from -1000 to 1000 on each axis.
            if (SelsPDFs.Count > 0 || SteelMember3Ds.Count() > 1)
            {
                RalleTro.PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS,
                                                            X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS,
                                                            1, MainViewPort);
            }
            else
            {
                RalleTro.PlotTools.ZoomAll_sReports(-1000, -1000, -1000, 1000, 1000, 1000,
                                                            1, MainViewPort);
            }

            optISOView.Tag = view;
        }
        private MeshElement3D GetHitResult(Point location)
        {
            // Returns the MeshElement3D under the point, or null when nothing is hit or the hit
            // visual is of another type.
            var hit = VisualTreeHelper.HitTest(this.MainViewPort, location);

            if (hit != null)
            {
                if (hit.VisualHit is MeshElement3D)
                {
                    var hitModel = (MeshElement3D)hit.VisualHit;
                    return hitModel;
                }
            }
            return null;
        }
        private void Zborder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        public void chkFullScreen_Click(object sender, RoutedEventArgs e)
        {
            // When checked, a separate FrmViewISO opens with the current sPDF and the Smart ISO
            // setting, and the embedded preview is collapsed.
            if (chkFullScreen.IsChecked.GetValueOrDefault() == true)
            {
                FrmViewISO = new FrmViewISO(this, sPDF, mnuSmartISO.IsChecked);
                FrmViewISO.Show();
                grdViewISO.Visibility = Visibility.Collapsed;
            }
            else
            {
                grdViewISO.Visibility = Visibility.Visible;
                // path_sPDF is the last path loaded inline, so the PDF is reloaded only when the
                // selected file differs. With no sPDF, the image is cleared instead.
                if (sPDF != null && path_sPDF != sPDF.Path_sPDF)
                {
                    grdViewISO.Visibility = Visibility.Visible;
                    SPDF.Loadpdf(imgPDF, sPDF.Path_sPDF, mnuSmartISO.IsChecked, sPDF.IsC2ISO, sPDF.IsWithDesignISO);
                    path_sPDF = sPDF.Path_sPDF;
                    // Records which Smart ISO setting the inline preview was loaded with.
                    isViewC2ISO = mnuSmartISO.IsChecked;
                }
                else if (sPDF == null)
                {
                    imgPDF.Source = null;
                }
            }
        }
    }
}
