/*
 * Handles output and inspection for a WPF window that shows a tower model in a 3D viewport. It
 * draws a dimension between selected elements and records where a picked text label was moved. It
 * also switches the PDF preview mode, exports loads to Excel and prints the viewport into a
 * one-page PDF through a PNG file. Its last jobs are filling the support detail boxes and the
 * displacements grid. The methods share the window's element, support and PDF collections, the
 * current `dIM_3D` and the static `TEXT_RELO_TBL.SelectedText`, which the mouse-up handler uses up
 * and clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Input;

using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using HelixToolkit.Wpf;

using System.Diagnostics;
using Microsoft.Win32;

using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : Window
    {        

        /// <summary>
        /// Replaces the dimension shown in the viewport with one that spans the two selected
        /// element end points lying farthest apart.
        /// </summary>
        private void Show_Dim()
        {
            // The previous dimension's visuals are removed first, so repeated calls do not stack
            // dimensions. If nothing qualifies below, the old dimension stays removed and no new
            // one is drawn.
            if (dIM_3D != null)
            {
                foreach (var i3s in dIM_3D.V3Ds)
                    MainViewPort.Children.Remove(i3s);

                foreach (var i3s in dIM_3D.T_V3Ds)
                    MainViewPort.Children.Remove(i3s);
            }
            
            // This check keeps the `First()` below from running on an empty sequence.
            if ((from r in EL_3DMs where r.IsSelected && r.sPDF != null select r).Count() > 0)
            {
                // Cross-joins every selected element's `PT_FROM` with every selected element's
                // `PT_TO`, including an element with itself, and keeps the pair with the greatest
                // distance. For example, with A running (0,0,0)→(0,0,1000) and B running
                // (0,0,1000)→(0,0,3000), A's start and B's end give the largest length (3000), so
                // the dimension covers both elements.
                var Pts = (from r1 in (from r in EL_3DMs where r.IsSelected && r.sPDF != null select new { PT_FROM = r.PT_FROM, EL_TBL1 = r.EL_TBL, sPDF1 = r.sPDF })
                           from r2 in (from r in EL_3DMs where r.IsSelected && r.sPDF != null select new { PT_TO = r.PT_TO, EL_TBL2 = r.EL_TBL, sPDF2 = r.sPDF })
                           orderby (r1.PT_FROM - r2.PT_TO).Length descending
                           select new { r1, r2 }).First();

                // Coordinates come from the PDF's report when it has one, and from `sGenM`
                // otherwise.
                List<CII_COOR_TBL> cII_COOR_TBLs = new List<CII_COOR_TBL>();
                if ((Pts.r1.sPDF1 as SPDF).sReport != null)
                    cII_COOR_TBLs.AddRange((Pts.r1.sPDF1 as SPDF).sReport.CII_COOR_TBLs);
                else
                    cII_COOR_TBLs.AddRange((Pts.r1.sPDF1 as SPDF).sGenM.CII_COOR_TBLs);

                // The second element's coordinate table is added only when its `EL_REF_FID`
                // differs from the first's. When the two share that value, only the first table is
                // used.
                if (Pts.r1.EL_TBL1.EL_REF_FID != Pts.r2.EL_TBL2.EL_REF_FID)
                {
                    if ((Pts.r2.sPDF2 as SPDF).sReport != null)
                        cII_COOR_TBLs.AddRange((Pts.r2.sPDF2 as SPDF).sReport.CII_COOR_TBLs);
                    else
                        cII_COOR_TBLs.AddRange((Pts.r2.sPDF2 as SPDF).sGenM.CII_COOR_TBLs);
                }

                // Both elements and the merged coordinates go to `DIM_3D`. Its two visual
                // collections are then added to the viewport, where the next call removes them
                // again.
                dIM_3D = new DIM_3D(Pts.r1.EL_TBL1, Pts.r2.EL_TBL2, cII_COOR_TBLs, MyPrograms.sPDFViewer, false, false);

                foreach (var i3s in dIM_3D.V3Ds)
                    MainViewPort.Children.Add(i3s);

                foreach (var i3s in dIM_3D.T_V3Ds)
                    MainViewPort.Children.Add(i3s);
            }
        }

        /// <summary>
        /// Ends a text relocation. It runs only while a text label is selected and a report to
        /// receive the change is set.
        /// </summary>
        private void MainViewPort_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (TEXT_RELO_TBL.SelectedText != null && sReport_TEXT_RELO != null)
            {
                TEXT_RELO_TBL tEXT_RELO_TBL;
                // If the report already has a relocation record for this text, only that record's
                // manual position and directions are overwritten. Otherwise a new record is added
                // that keeps both the original and the current position.
                if (TEXT_RELO_TBL.IsExisting(sReport_TEXT_RELO.TEXT_RELO_TBLs, TEXT_RELO_TBL.SelectedText, out tEXT_RELO_TBL))
                {
                    tEXT_RELO_TBL.Position_Manual = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X,
                                                                TEXT_RELO_TBL.SelectedText.Position.Y,
                                                                TEXT_RELO_TBL.SelectedText.Position.Z
                                                                );

                    tEXT_RELO_TBL.TextDirection_Manual = TEXT_RELO_TBL.SelectedText.TextDirection;
                    tEXT_RELO_TBL.UpDirection_Manual = TEXT_RELO_TBL.SelectedText.UpDirection;                    
                }
                else
                {
                    sReport_TEXT_RELO.TEXT_RELO_TBLs.Add(
                        new TEXT_RELO_TBL(sReport_TEXT_RELO.JOBNAME, true, TEXT_RELO_TBL.SelectedText.Text_3D_Type,
                                             TEXT_RELO_TBL.SelectedText.Text,
                                             TEXT_RELO_TBL.SelectedText.PositionOrg,
                                             TEXT_RELO_TBL.SelectedText.Position,
                                             TEXT_RELO_TBL.SelectedText.Node,
                                             TEXT_RELO_TBL.SelectedText.CoordsRef,
                                             TEXT_RELO_TBL.SelectedText.CoordsCenter,
                                             TEXT_RELO_TBL.SelectedText.TextDirection,
                                             TEXT_RELO_TBL.SelectedText.UpDirection)
                        );
                }

                // Clearing the selection and the report means each pick is committed once, and
                // later releases do nothing until a new text is selected.
                TEXT_RELO_TBL.SelectedText.IsSelected = false;
                TEXT_RELO_TBL.SelectedText = null;
                sReport_TEXT_RELO = null;
            }
        }

        /// <summary>
        /// Returns the mesh under a viewport point. It returns null when nothing is hit or when the
        /// top visual hit is not a `MeshElement3D`.
        /// </summary>
        private MeshElement3D GetHitResult(Point location)
        {
            HitTestResult result = VisualTreeHelper.HitTest(this.MainViewPort, location);

            if (result != null)
            {
                if (result.VisualHit is MeshElement3D)
                {
                    MeshElement3D visual = (MeshElement3D)(result.VisualHit);
                    return visual;
                }
            }

            return null;            
        }

        /// <summary>
        /// Each click flips the stress view flag and reloads the selected PDF in the new mode.
        /// Nothing happens when no PDF is selected.
        /// </summary>
        private void Zborder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.lstsPDFs.SelectedItem == null)
                return;

            isShowStressISO = !isShowStressISO;
            SPDF pDFFile = (SPDF)this.lstsPDFs.SelectedItem;
            SPDF.Loadpdf(imgPDF, pDFFile.Path_sPDF, isShowStressISO, pDFFile.IsC2ISO, true);            
        }

        /// <summary>
        /// Asks for an Excel file name, with the plot group name suggested. Cancelling leaves the
        /// path empty and ends the method.
        /// </summary>
        private void mnuExportLoads_Click(object sender, RoutedEventArgs e)
        {
            int C1 = 0, C2 = 0, C3 = 0, icount = 0;
            string csPathfile = "";

            SaveFileDialog saveFileDialog = new SaveFileDialog(); 
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog.Filter = "Excel File (*.xlsx)|*.xlsx";
            saveFileDialog.FileName = (this.cmbPlotGroup.SelectedItem as TowerDefineTable).Name + ".xlsx";

            if (saveFileDialog.ShowDialog() == true)
            {
                csPathfile = saveFileDialog.FileNames[0];
            }

            if (csPathfile == "")
                return;

            Companies companies = default(Companies);
            if ((from r in SelsPDFs where r.Company == Companies.CAESAR_II.ToString() select r).Count() > 0)
                companies = Companies.CAESAR_II;
            else if ((from r in SelsPDFs where r.Company == Companies.BENTLEY.ToString() select r).Count() > 0)
                companies = Companies.BENTLEY;



            string Parent_Dir = Path.GetDirectoryName(csPathfile);
            if (Parent_Dir.Right(1) != "\\")
                Parent_Dir += "\\";

            string targetPath = Path.GetDirectoryName(SelsPDFs.First().Path_sPDF);
            
            // The workbook is written under the name of the `towerDefineTable` field, with the
            // current length unit and the load table collection.
            Report_Support_Loads.CreateLoadInformExcel_Tower(csPathfile, towerDefineTable.Name, LOADS_VG_TBLs, EL_PRITERO.UNIT_L);
        }


        /// <summary>
        /// A factor of 6 renders the viewport at 576 DPI. `Print_System_View` sets the path to
        /// empty on cancel or when the file is locked, so the open prompt appears only after a PDF
        /// was written.
        /// </summary>
        private void mnuPrintPlot_Click(object sender, RoutedEventArgs e)
        {
            string pathfilePDF = "";
            double resolutionf = 6;

            pathfilePDF = towerDefineTable.Name + ".pdf";

            this.Print_System_View(resolutionf, ref pathfilePDF);

            if (pathfilePDF != "" && MessageBox.Show("Do you want to open the created pdf file?","Confirmation", MessageBoxButton.OKCancel,MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                Process.Start(pathfilePDF);
            }
        }

        /// <summary>
        /// On entry `path_file` holds the suggested name. On exit it holds the saved PDF path, or
        /// an empty string when the dialog was cancelled or the file is open in another program.
        /// </summary>
        private void Print_System_View(double resolutionf, ref string path_file)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "PDF File (*.pdf)|*.pdf";                    
            saveFileDialog.FileName = Path.GetFileName(path_file);

            if (saveFileDialog.ShowDialog() == true)
            {
                path_file = saveFileDialog.FileNames[0];
            }
            else path_file = "";

            if (path_file == "")
                return;

            if (MyFunctions.IsFileExistsAndInUsebyOther(path_file))
            {
                MessageBox.Show("Please close the file, [" + Path.GetFileName(path_file) + "] from other software and try again.", "Information", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                path_file = "";
            }
            else
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // The PNG is written next to the PDF with an underscore prefix, so
                // C:\out\Tower1.pdf yields C:\out\_Tower1.png. That file is left on disk.
                string pathfilePNG = Path.Combine(Path.GetDirectoryName(path_file), "_" + Path.GetFileNameWithoutExtension(path_file) + ".png");
                
                // The viewport size is truncated to whole units, scaled and reduced by 2. An
                // 800×600 viewport gives 4798×3598 pixels, and rendering at 96×6 DPI makes the
                // whole view fill that larger bitmap.
                double w = (int)MainViewPort.ActualWidth * resolutionf - 2;
                double h = (int)MainViewPort.ActualHeight * resolutionf - 2;

                RenderTargetBitmap renderTarget =new RenderTargetBitmap(w.ToInt32(),h.ToInt32(),96 * resolutionf,96 * resolutionf,PixelFormats.Pbgra32);
                renderTarget.Render(MainViewPort);
                PngBitmapEncoder pngImage = new PngBitmapEncoder();
                pngImage.Frames.Add(BitmapFrame.Create(renderTarget));
                var streamfile = File.Create(pathfilePNG);
                pngImage.Save(streamfile);
                streamfile.Position = 0;

                double iw = w;
                using (PdfDocument document = new PdfDocument())
                {
                    PdfPage page = document.AddPage();

                    // The image is read back from the start of the stream the PNG was just written to.
                    using (XImage img = XImage.FromStream(streamfile))
                    {
                        // The drawn height follows the image's aspect ratio, so here `ih` equals
                        // `h`. The page is sized in points equal to the pixel counts. For
                        // 4798×3598 the image is drawn at about (120, 144) with size about
                        // 4558×3418, which is 95% scale with a 2.5% left and 4% top offset.
                        int ih = (int)((double)iw / (double)img.PixelWidth * (double)img.PixelHeight);
                        page.Width = w;
                        page.Height = h;

                        XGraphics gfx = XGraphics.FromPdfPage(page);
                        gfx.DrawImage(img, iw * 0.025, ih * 0.04, iw * 0.95, ih * 0.95);
                    }

                    document.Save(path_file);
                }

                // The stream is disposed only after the document is saved, because the `XImage`
                // was read from it.
                streamfile.Dispose();

                Mouse.OverrideCursor = null;
            }
        }


        /// <summary>
        /// Fills the support boxes from the selected supports. When no support is selected, or none
        /// of them has a PDF, the NPS and coordinate boxes are cleared and the ISO box is left
        /// unchanged. One support gets its own values, and several get their shared value or
        /// "Various".
        /// </summary>
        public void Show_Support_Info()
        {
            List<SPDF> sPDFs_tmp = (from r in SUPP_3DMs where r.IsSelected && r.sPDF != null select (SPDF)r.sPDF).ToList();
            List<SUPP_PRITERO> supp_3DMs1 = (from r in SUPP_3DMs where r.IsSelected select r).ToList();

            var r2 = from r in sPDFs_tmp select new { ISO = r.Name_sPDF, STRESSFILE = r.STRESSFILE };

            if (supp_3DMs1.Count() == 0 || sPDFs_tmp.Count() == 0)
            {
                txtSuppNPS.Text = ""; txtSuppEast.Text = ""; txtSuppNorth.Text = ""; txtSuppEL.Text = "";                
            }
            else if (supp_3DMs1.Count() == 1)
            {
                SUPP_PRITERO supp_PRITERO = (from r in SUPP_3DMs where r.IsSelected select r).First();
                SReport report = sPDFs_tmp[0].sReport;                

                // The coordinate row is looked up by the support's node, in the report table or
                // else in the `sGenM` table. If no row matches, the east, north and elevation
                // boxes stay blank.
                CII_COOR_TBL cII_COOR_TBL = (report != null ? (IEnumerable<CII_COOR_TBL>)report.CII_COOR_TBLs : sPDFs_tmp[0].sGenM.CII_COOR_TBLs).FirstOrDefault(r => r.COOR_NODE == supp_PRITERO.NODE);

                txtISO.Text = sPDFs_tmp[0].Name_sPDF;
                // When the OD has no nominal size label, the raw OD is shown with its unit.
                // Millimetres are rounded to whole numbers (168.3 gives "168 mm"), and other units
                // keep one decimal.
                string st = supp_PRITERO.OD.NPSFROMOD(EL_PRITERO.UNIT_L);
                if (st == "")
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
                        st = supp_PRITERO.OD.ToString("0") + " " + EL_PRITERO.UNIT_L.ToString();
                    else
                        st = supp_PRITERO.OD.ToString("0.0") + " " + EL_PRITERO.UNIT_L.ToString();
                }

                txtSuppNPS.Text = st;

                // With north along −X, east is −Z and north is −X. Otherwise east is X and north
                // is −Z, and elevation is Y in both cases. For example, (1000, 5000, −2000) shows
                // east 1000, north 2000 and EL 5000 by default, and east 2000, north −1000 with
                // −X.
                if (NorthDir == "-X")
                {
                    txtSuppEast.Text = (cII_COOR_TBL != null) ? (cII_COOR_TBL.COOR_Z * -1).ToString("0") : "";
                    txtSuppNorth.Text = (cII_COOR_TBL != null) ? (cII_COOR_TBL.COOR_X * -1).ToString("0") : "";                                        
                }
                else
                {
                    txtSuppEast.Text = (cII_COOR_TBL != null) ? cII_COOR_TBL.COOR_X.ToString("0") : "";
                    txtSuppNorth.Text = (cII_COOR_TBL != null) ? (cII_COOR_TBL.COOR_Z * -1).ToString("0") : "";
                }

                txtSuppEL.Text = (cII_COOR_TBL != null) ? cII_COOR_TBL.COOR_Y.ToString("0") : "";                
            }
            else
            {
                // The ISO box shows a PDF name only when every selected support comes from the
                // same one.
                List<string> st1 = (from r in sPDFs_tmp select r.Name_sPDF).Distinct().ToList();
                if (st1.Count() == 1)
                    txtISO.Text = st1[0];
                else
                    txtISO.Text = "Various";

                // When all selected supports share an empty NPS label, the first support's raw OD
                // is shown in its place.
                List<string> st2 = (from r in supp_3DMs1 select r.OD.NPSFROMOD(EL_PRITERO.UNIT_L)).Distinct().ToList();
                if (st2.Count() == 1)
                {
                    if (st2[0] != "")
                        txtSuppNPS.Text = st2[0];
                    else
                    {
                        string st;
                        if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
                            st = supp_3DMs1[0].OD.ToString("0") + " " + EL_PRITERO.UNIT_L.ToString();
                        else
                            st = supp_3DMs1[0].OD.ToString("0.0") + " " + EL_PRITERO.UNIT_L.ToString();

                        txtSuppNPS.Text = st;
                    }
                }
                else
                    txtSuppNPS.Text = "Various";

                txtSuppEast.Text = "Various"; txtSuppNorth.Text = "Various"; txtSuppEL.Text = "Various";
            }
        }

        /// <summary>
        /// Moves the progress bar to the reported percentage.
        /// </summary>
        private void ReportProgress(object sender, ProgressReportModel e)
        {
            this.pbProgress.Value = e.PercentageComplete;
        }


        #region Displacements

        /// <summary>
        /// Collects displacement rows for the end nodes of the selected elements and for the nodes
        /// of the selected supports. It lists them by node and hides the group when there are none.
        /// </summary>
        private void Show_Displacements_Data()
        {
            List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs = new List<DISPLACEMENTS_TBL>();

            // `Union` compares the anonymous pairs by value, so a node shared by two connected
            // elements of the same PDF is looked up once.
            var ELs = (from r1 in (from r in EL_3DMs where r.IsSelected && r.sPDF != null select new { sPDF = r.sPDF, ELN = r.EL_FROM })
                       select new { sPDF = r1.sPDF, ELN = r1.ELN }).Union((from r in EL_3DMs where r.IsSelected && r.sPDF != null select new { sPDF = r.sPDF, ELN = r.EL_TO })).Distinct();

            foreach (var i in ELs)
            {
                // The PDF is matched by path against `SelsPDFs`, and elements whose PDF is not in
                // that list add no rows.
                SPDF sPDF = SelsPDFs.FirstOrDefault(r => r.Path_sPDF == ((SPDF)i.sPDF).Path_sPDF);
                if (sPDF != null)
                    dISPLACEMENTS_TBLs.AddRange((from r in sPDF.sReport.DISPLACEMENTS_TBLs where r.NODE == i.ELN select r).ToList());
            }


            var nods = (from r in SUPP_3DMs where r.IsSelected && r.sPDF != null select new { sPDF = r.sPDF, NODE = r.NODE }).Distinct();

            foreach (var i in nods)
            {
                SPDF sPDF = SelsPDFs.First(r => r.Path_sPDF == ((SPDF)i.sPDF).Path_sPDF);
                dISPLACEMENTS_TBLs.AddRange((from r in sPDF.sReport.DISPLACEMENTS_TBLs where r.NODE == i.NODE select r));
            }

            // The grid's item count after binding decides whether the displacements group is shown
            // or collapsed.
            this.grdDisplacements.ItemsSource = dISPLACEMENTS_TBLs.OrderBy(r => r.NODE);
            if (this.grdDisplacements.Items.Count == 0)
                this.grpDisplacements.Visibility = System.Windows.Visibility.Collapsed;
            else
                this.grpDisplacements.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion
    }
}
