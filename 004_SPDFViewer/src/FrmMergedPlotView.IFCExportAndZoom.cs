/*
 * Handles IFC export, resets the view on double-click, hides the window instead of closing it, and
 * zooms the 3D viewport. The IFC export runs in four steps: it asks for a file name and options,
 * marks supports that have a pipe rising from them, builds the load and restraint text for each
 * piping support, and gathers the displacement tables of the selected reports. The last step is a
 * modal processing window. Each zoom method fits the camera to a box in scaled model units and
 * then sets the orthographic width so the view covers that box with a margin.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.IFC;
using RalleTro.OpenSTAAD;
using RalleTro.Tools;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        private void mnuExportIFC_Click(object sender, RoutedEventArgs e)
        {
            // Export stops early unless at least one non-equipment element is loaded.
            if (EL_3DMs.Where(r => !r.IsEquipment).Count() == 0)
            {
                MessageBox.Show("There is no standard piping to creat IFC.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            string fileName = "";
            SaveFileDialog sdlg = new SaveFileDialog();
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Industry Foundation Classes (*.ifc)|*.ifc";
            string s = "";
            // The default file name comes from the selected plot group. In StructuralZone mode that is a
            // ModuleDefineTable, otherwise a plain string.
            if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
                s = (cmbPlotGroup.SelectedItem as ModuleDefineTable).Name;
            else s = (cmbPlotGroup.SelectedItem as string);
            // The dialog pre-fills the group name, which is either a ModuleDefineTable's Name or
            // the selected string.
            dlg.FileName = s + ".ifc";
            if ((bool)dlg.ShowDialog())
            {
                fileName = dlg.FileNames[0];
            }
            // If the dialog is cancelled, fileName stays empty and the export ends here.
            if (fileName == "") return;
            FrmOptionsIFC o = new FrmOptionsIFC(frmSPDFViewer);
            o.ShowDialog();
            // FrmOptionsIFC sets Result; export goes on only when the options dialog reports true.
            if (!o.Result) return;

            // Support flags are computed only while no support in SUPP_3DMs has IswithUppderLine
            // set. Once any support is flagged, later exports keep the existing flags.
            if (SUPP_3DMs.Where(r => r.IswithUppderLine).Count() == 0)
            {
                foreach (SPDF sPDF in SelsPDFs)
                {
                    foreach (SUPP_PRITERO sUPP_PRITERO in sPDF.sReport.SUPP_3DMs)
                    {
                        // The check starts at the support's own node.
                        int f = sUPP_PRITERO.NODE;
                        // On a bend node whose element has EL_BENDAUX above zero, the check moves
                        // to that element's EL_TO node.
                        if (sPDF.sReport.BendNodes.Contains(sUPP_PRITERO.NODE))
                        {
                            var item = sPDF.sReport.CII_EL_TBLs.FirstOrDefault(r => r.EL_ID == sUPP_PRITERO.EL_ID);
                            if (item != null)
                            {
                                if (item.EL_BENDAUX > 0) f = item.EL_TO;
                            }
                        }
                        // A support gets IswithUppderLine when an element leaves node f with
                        // EL_REF_VY above 0.99, or arrives at f with EL_REF_VY below -0.99. Either
                        // case is a member rising from f along Y.
                        var ELs = sPDF.sReport.CII_EL_TBLs.Where(r => (r.EL_FROM == f && r.EL_REF_VY > 0.99 || r.EL_TO == f && r.EL_REF_VY < -0.99));
                        if (ELs.Count() > 0)
                        {
                            sUPP_PRITERO.IswithUppderLine = true;
                        }
                    }
                }
            }

            List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs = new List<DISPLACEMENTS_TBL>();
            foreach (SPDF sPDF in SelsPDFs)
            {
                // Load text is built only for non-equipment supports. A support with no "MAX" row
                // in LOADS_TBLs keeps whatever strings it already had.
                foreach (SUPP_PRITERO sUPP_PRITERO in sPDF.sReport.SUPP_3DMs.Where(r => !r.IsEquipment))
                {
                    LOADS_TBL loadMAX = sPDF.sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" && r.NODE == sUPP_PRITERO.NODE).FirstOrDefault();
                    if (loadMAX != null)
                    {
                        string s2 = "";
                        // StringforLoads lists only nonzero components, joined by commas, in the
                        // order Fv, Fe, Fn, |Fa|, |Fl|. It is empty when all of them are zero.
                        if (loadMAX.FY.Abs() > 0) s2 += "Fv= " + loadMAX.FY.ToDisplayForce(loadMAX.FUNITS);
                        // The horizontal components map to east and north by NorthDir. With "-Z",
                        // east is FX and north is -FZ. In any other case, east is -FZ and north is
                        // -FX. For example, with NorthDir "-Z", FY=-12, FX=0 and FZ=5 give "Fv= "
                        // for -12 followed by ",Fn= " for -5, each formatted by ToDisplayForce in
                        // FUNITS.
                        if (sPDF.sReport.NorthDir == "-Z")
                        {
                            if (loadMAX.FX.Abs() > 0) s2 += (s2 == "" ? "" : ",") + "Fe= " + loadMAX.FX.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FZ.Abs() > 0) s2 += (s2 == "" ? "" : ",") + "Fn= " + (-loadMAX.FZ).ToDisplayForce(loadMAX.FUNITS);
                        }
                        else
                        {
                            if (loadMAX.FZ.Abs() > 0) s2 += (s2 == "" ? "" : ",") + "Fe= " + (-loadMAX.FZ).ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FX.Abs() > 0) s2 += (s2 == "" ? "" : ",") + "Fn= " + (-loadMAX.FX).ToDisplayForce(loadMAX.FUNITS);
                        }
                        if (loadMAX.FA_ABS > 0) s2 += (s2 == "" ? "" : ",") + "|Fa|= " + (loadMAX.FA_ABS).ToDisplayForce(loadMAX.FUNITS);
                        if (loadMAX.FL_ABS > 0) s2 += (s2 == "" ? "" : ",") + "|Fl|= " + (loadMAX.FL_ABS).ToDisplayForce(loadMAX.FUNITS);

                        sUPP_PRITERO.StringforLoads = s2;

                        string s3 = "";
                        string s4 = "";
                        string s5 = "";
                        string s6 = "";
                        string s7 = "";
                        string s8 = "";
                        string s9 = "";
                        string s10 = "";
                        string s11 = "";
                        string s12 = "";
                        string s13 = "";
                        // s14 is the label for the vertical component. One licensed company always
                        // gets "Fv= ". Otherwise the label follows the up axis: "Fz= " when IsZUp,
                        // else "Fy= ".
                        string s14 = MyLicense.Company == Companies.DORDAREX ? "Fv= " : (EL_PRITERO.IsZUp ? "Fz= " : "Fy= ");
                        // The vertical hydro, sustained, WNC, max and operating values come from
                        // the Z fields when IsZUp and from the Y fields otherwise. The two
                        // horizontal operating values fill s9 with s10 (Z up) or s9 with s12 (Y
                        // up); the third slot stays empty.
                        if (EL_PRITERO.IsZUp)
                        {
                            if (loadMAX.FZ_H.Abs() > 0) s3 = s14 + loadMAX.FZ_H.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FZ_S.Abs() > 0) s4 = s14 + loadMAX.FZ_S.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FZ_E.Abs() > 0) s5 = s14 + loadMAX.FZ_E.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FZ.Abs() > 0) s6 = s14 + loadMAX.FZ.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FZ_OPE.Abs() > 0) s13 = s14 + loadMAX.FZ_OPE.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FX_OPE.Abs() > 0) s9 = "Fx= " + loadMAX.FX_OPE.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FY_OPE.Abs() > 0) s10 = "Fy= " + loadMAX.FY_OPE.ToDisplayForce(loadMAX.FUNITS);
                        }
                        else
                        {
                            if (loadMAX.FY_H.Abs() > 0) s3 = s14 + loadMAX.FY_H.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FY_S.Abs() > 0) s4 = s14 + loadMAX.FY_S.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FY_E.Abs() > 0) s5 = s14 + loadMAX.FY_E.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FY.Abs() > 0) s6 = s14 + loadMAX.FY.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FY_OPE.Abs() > 0) s13 = s14 + loadMAX.FY_OPE.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FX_OPE.Abs() > 0) s9 = "Fx= " + loadMAX.FX_OPE.ToDisplayForce(loadMAX.FUNITS);
                            if (loadMAX.FZ_OPE.Abs() > 0) s12 = "Fz= " + loadMAX.FZ_OPE.ToDisplayForce(loadMAX.FUNITS);
                        }
                        // The _T components fill their own strings whatever the up axis, each only
                        // when nonzero.
                        if (loadMAX.FX_T.Abs() > 0) s7 = "Fx= " + loadMAX.FX_T.ToDisplayForce(loadMAX.FUNITS);
                        if (loadMAX.FY_T.Abs() > 0) s8 = "Fy= " + loadMAX.FY_T.ToDisplayForce(loadMAX.FUNITS);
                        if (loadMAX.FZ_T.Abs() > 0) s11 = "Fz= " + loadMAX.FZ_T.ToDisplayForce(loadMAX.FUNITS);

                        // The operating string joins the vertical operating value, Fe and Fn,
                        // skipping the comma when nothing is in front.
                        if (loadMAX.FE_OPE.Abs() > 0) s13 += (s13 == "" ? "" : ",") + "Fe= " + loadMAX.FE_OPE.ToDisplayForce(loadMAX.FUNITS);
                        if (loadMAX.FN_OPE.Abs() > 0) s13 += (s13 == "" ? "" : ",") + "Fn= " + loadMAX.FN_OPE.ToDisplayForce(loadMAX.FUNITS);

                        sUPP_PRITERO.StringforLoads_HYD = s3;
                        sUPP_PRITERO.StringforLoads_SUS = s4;
                        sUPP_PRITERO.StringforLoads_WNC = s5;
                        sUPP_PRITERO.StringforLoads_FV_MAX = s6;
                        sUPP_PRITERO.StringforLoads_FX_T = s7;
                        sUPP_PRITERO.StringforLoads_FY_T = s8;
                        sUPP_PRITERO.StringforLoads_FZ_T = s11;
                        sUPP_PRITERO.StringforLoads_FX_OPE = s9;
                        sUPP_PRITERO.StringforLoads_FY_OPE = s10;
                        sUPP_PRITERO.StringforLoads_FZ_OPE = s12;
                        sUPP_PRITERO.StringforLoads_OPE = s13;
                        // StringforTypes is copied straight from the MAX row's TYPE.
                        sUPP_PRITERO.StringforTypes = loadMAX.TYPE;

                        // Friction, gap, tags and note come from the first restraint-note row for
                        // this node and are left unchanged when there is none.
                        REST_NOTE_TBL rEST_NOTE_TBL = sPDF.sReport.REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == sUPP_PRITERO.NODE);
                        if (rEST_NOTE_TBL != null)
                        {
                            sUPP_PRITERO.StringforFriction = rEST_NOTE_TBL.REST_NOTE_INPUTMU;
                            sUPP_PRITERO.StringforGap = rEST_NOTE_TBL.REST_NOTE_INPUTGAP;
                            sUPP_PRITERO.StringEngTag = rEST_NOTE_TBL.REST_ENG_ALLTAGS;
                            sUPP_PRITERO.StringNote = rEST_NOTE_TBL.REST_NOTE_LOADTBL;

                        }
                    }
                }
                // dISPLACEMENTS_TBLs gathers every selected report's displacements. The FID == -1
                // pass then writes the current file's FILE_ID into each matching row's
                // COOR_TBL.COOR_FID.
                dISPLACEMENTS_TBLs.AddRange(sPDF.sReport.DISPLACEMENTS_TBLs);
                foreach (var item in dISPLACEMENTS_TBLs.Where(r => r.FID == -1).ToList())
                {
                    item.COOR_TBL.COOR_FID = sPDF.FILE_ID;
                }
            }
            // In StructuralZone mode no group name is passed to the IFC writer. The name was used only for
            // the default file name.
            if (sPDFReviewMode == sPDFReviewModes.StructuralZone) s = "";
            // The IFC writer gets the file name, north direction, group name, hot-case option,
            // elements, supports, reports and collected displacements.
            if (EL_3DMs.Where(r => !r.IsEquipment).Count() > 0)
            {
                FrmProcessingIFC frmIFC = new FrmProcessingIFC(fileName, NorthDir, s,
                Options_IFC.IsIncludeHotCase, EL_3DMs, SUPP_3DMs, SelsPDFs, dISPLACEMENTS_TBLs, 0);
                frmIFC.Owner = this;
                frmIFC.ShowDialog();

                // The saved message appears only when the processing window sets IsOK.
                if (frmIFC.IsOK)
                {
                    MessageBox.Show(fileName + " saved.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show("There is no standard piping to creat IFC", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }


        }

        /// <summary>
        /// Double-clicking re-centres the camera on the cursor using coordinates from the selected
        /// PDFs.
        /// </summary>
        private void MainViewPort_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            List<CII_COOR_TBL> cII_COOR_TBLs = new List<CII_COOR_TBL>();
            // Report coordinates take precedence. sGenM coordinates are used only when no selected
            // PDF has an sReport.
            if (SelsPDFs.Where(r => r.sReport != null).Count() > 0)
            {
                foreach (var item in SelsPDFs.Where(r => r.sReport != null))
                {
                    cII_COOR_TBLs.AddRange(item.sReport.CII_COOR_TBLs);
                }
            }
            else if (SelsPDFs.Where(r => r.sGenM != null).Count() > 0)
            {
                foreach (var item in SelsPDFs.Where(r => r.sGenM != null))
                {
                    cII_COOR_TBLs.AddRange(item.sGenM.CII_COOR_TBLs);
                }
            }

            // With no coordinates gathered, the camera is left unchanged.
            if (cII_COOR_TBLs.Count > 0) PlotTools.CameraResetforCursorPosition(MainViewPort, cII_COOR_TBLs);

        }

        /// <summary>
        /// Closing is cancelled and the window is hidden, so the same instance stays in use.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
            // Clearing the search and rerunning retrieve refreshes the main viewer's list.
            frmSPDFViewer.txtSearch.Text = "";
            frmSPDFViewer.cmdRetrieve_Click(null, null);
            // The selection handler that matches the viewer's current mode is then run again to
            // redraw its panes.
            if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.StressVSIFC)
            {
                frmSPDFViewer.lstsPDFs_IFC_SelectionChanged(null, null);
            }
            else if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                frmSPDFViewer.lstsPDFs_NEW_SelectionChanged(null, null);
            }
            else frmSPDFViewer.LstsPDFs_SelectionChanged(null, null);

            // Each open STAAD model's origin is saved to Path_STAADOrigins before the list is
            // cleared. Clearing first would lose the origins.
            foreach (STAADModel item in STAADs)
            {
                STAADOrigins.SetOrigin(Path_STAADOrigins, item);
            }
            STAADs.Clear();
            STAAD = null;
        }

        public void ZoomAll()
        {
            // StructuralZone mode sets the view direction first and fits once, then returns
            // without clearing imgPDF.
            if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
            {
                MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
                // Bounds are model units scaled by GPS, the same scale the drawn geometry uses.
                // StructuralZone mode fits with a margin factor of 1.
                PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1, MainViewPort);
                return;
            }

            if (SelsPDFs.Count > 0)
            {
                // With PDFs selected, the fit runs before and after SetView so the final fit
                // matches the new (-1,-1,-1) look direction, with a 1.5 margin factor.
                PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1.5, MainViewPort);
                MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
                PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1.5, MainViewPort);
            }
            else
            {
                MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
                // With nothing selected, a cube spanning ±1000 in each axis is fitted with a 1.2
                // margin factor.
                PlotTools.ZoomAll_sReports(-1000, -1000, -1000, 1000, 1000, 1000, 1.2, MainViewPort);
            }

            // imgPDF is cleared in both non-StructuralZone cases.
            imgPDF.Source = null;
        }

        /// <summary>
        /// Zooms onto a view box given in model coordinates. Its corners are first offset by the
        /// CII_COOR_TBL shifts and then scaled by GPS.
        /// </summary>
        public void ZoomPerVBox(VBOX vBox)
        {
            double x1 = (vBox.X1 + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS;
            double y1 = (vBox.Y1 + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS;
            double z1 = (vBox.Z1 + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS;
            double x2 = (vBox.X2 + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS;
            double y2 = (vBox.Y2 + CII_COOR_TBL.Shift_Y) * EL_PRITERO.GPS;
            double z2 = (vBox.Z2 + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS;
            // l is the camera's distance to its target before the zoom. The camera is placed back
            // at this distance after ZoomExtents picks the new target.
            double l = (MainViewPort.Camera.Position - MainViewPort.CameraController.CameraTarget).Length;
            Rect3D rect3D = new Rect3D(x1, y1, z1, x2 - x1, y2 - y1, z2 - z1);
            MainViewPort.ZoomExtents(rect3D, 0);
            Point3D targetPosition = MainViewPort.CameraController.CameraTarget;
            Vector3D vv = MainViewPort.CameraController.CameraLookDirection;
            // The look direction is normalized so that stepping back from the target along it by l
            // gives exactly distance l.
            vv.Normalize();
            Point3D newPosition = new Point3D();
            newPosition.X = targetPosition.X - vv.X * l;
            newPosition.Y = targetPosition.Y - vv.Y * l;
            newPosition.Z = targetPosition.Z - vv.Z * l;
            MainViewPort.Camera.Position = newPosition;
            MainViewPort.CameraController.CameraTarget = targetPosition;
            Double Distance = 0;
            Distance = l;
            (MainViewPort.Camera as OrthographicCamera).Width = Distance * 1.1;
        }

        /// <summary>
        /// Zooms onto the bounding box of all selected elements, taking both end points of each. It
        /// returns at once when nothing is selected.
        /// </summary>
        public void ZoomSelected()
        {
            IEnumerable<EL_PRITERO> selEls = EL_3DMs.Where(r => r.IsSelected == true);
            if (selEls.Count() == 0) return;
            // Each bound is the smaller or larger of the PT_FROM and PT_TO extremes, so the box
            // covers both ends of every selected element.
            double x1 = Math.Min(selEls.Min(r => r.PT_FROM.X), selEls.Min(r => r.PT_TO.X));
            double y1 = Math.Min(selEls.Min(r => r.PT_FROM.Y), selEls.Min(r => r.PT_TO.Y));
            double z1 = Math.Min(selEls.Min(r => r.PT_FROM.Z), selEls.Min(r => r.PT_TO.Z));
            double x2 = Math.Max(selEls.Max(r => r.PT_FROM.X), selEls.Max(r => r.PT_TO.X));
            double y2 = Math.Max(selEls.Max(r => r.PT_FROM.Y), selEls.Max(r => r.PT_TO.Y));
            double z2 = Math.Max(selEls.Max(r => r.PT_FROM.Z), selEls.Max(r => r.PT_TO.Z));
            Rect3D rect3D = new Rect3D(x1, y1, z1, x2 - x1, y2 - y1, z2 - z1);
            MainViewPort.ZoomExtents(rect3D, 0);
            Point3D targetPosition = MainViewPort.CameraController.CameraTarget;
            Vector3D vv = MainViewPort.CameraController.CameraLookDirection;
            vv.Normalize();
            Point3D newPosition = new Point3D();
            // Unlike ZoomPerVBox, the camera distance comes from the box: dis is the
            // MyFunctions.Dis value between the two corners.
            double dis = MyFunctions.Dis(x1, y1, z1, x2, y2, z2);
            newPosition.X = targetPosition.X - vv.X * dis;
            newPosition.Y = targetPosition.Y - vv.Y * dis;
            newPosition.Z = targetPosition.Z - vv.Z * dis;
            MainViewPort.Camera.Position = newPosition;
            MainViewPort.CameraController.CameraTarget = targetPosition;
            Double Distance = 0;
            Distance = dis;
            (MainViewPort.Camera as OrthographicCamera).Width = Distance * 1.1;
        }
    }
}
