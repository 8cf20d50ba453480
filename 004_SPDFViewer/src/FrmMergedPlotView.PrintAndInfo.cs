/*
 * Prints the main viewport to a one-page PDF, replots when the level or section choice changes,
 * and fills the side panels with support details and node displacements for the current selection.
 * Print_System_View renders MainViewPort to a temporary PNG beside the target file, places it on a
 * PdfSharp page sized to the image, and deletes the PNG after saving. Show_Support_Info and
 * Show_Displacements_Data read the IsSelected flags on the shared collections and reach each
 * item's report through its sPDF. The selection handlers replot and then reset pbProgress, which
 * ReportProgress advances while work runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using Microsoft.Win32;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace SPDFViewer
{
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// resolutionf scales both pixel count and DPI; with factor 2 an 800x600 viewport gives a
        /// 1598x1198 bitmap at 192 DPI.
        /// </summary>
        private void Print_System_View(double resolutionf, ref string path_file)
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PDF File (*.pdf)|*.pdf";
            saveFileDialog.FileName = Path.GetFileName(path_file);
            // path_file is passed by ref so the caller sees the chosen path, or an empty string
            // when the dialog is cancelled or the file is locked.
            if ((bool)saveFileDialog.ShowDialog()) path_file = saveFileDialog.FileNames[0];
            else path_file = "";
            if (path_file == "") return;
            // A locked target also clears path_file, so the caller sees the same result as a
            // cancel.
            if (MyFunctions.IsFileExistsAndInUsebyOther(path_file))
            {
                System.Windows.MessageBox.Show("Please close the file, [" + Path.GetFileName(path_file) + "] from other software and try again.", "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                path_file = "";
                return;
            }
            // The wait cursor is set only after both early returns, so those exits never leave it
            // on; it is cleared at the end of the method.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // The temporary image sits in the same folder with a leading underscore, e.g.
            // C:\out\plan.pdf uses C:\out\_plan.png, and File.Create overwrites any file already
            // there.
            string path_img = Path.Combine(Path.GetDirectoryName(path_file), "_" + Path.GetFileNameWithoutExtension(path_file) + ".png");

            // The viewport size is cut to whole pixels before scaling, and 2 pixels are then taken
            // off each side length.
            double img_w = (int)MainViewPort.ActualWidth * resolutionf - 2;
            double img_h = (int)MainViewPort.ActualHeight * resolutionf - 2;

            // Scaling the DPI by the same factor keeps the visual at its on-screen layout size
            // while packing more pixels into it.
            var BmpRender = new RenderTargetBitmap(img_w.ToInt32(), img_h.ToInt32(), 96 * resolutionf, 96 * resolutionf, PixelFormats.Pbgra32);
            BmpRender.Render(MainViewPort);
            var pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(BmpRender));

            FileStream file = File.Create(path_img);
            pngEncoder.Save(file);
            file.Close();

            // One image pixel maps to one PDF point, so the page width equals the bitmap width.
            double w = img_w;
            using (PdfDocument document = new PdfDocument())
            {
                PdfPage page = document.AddPage();
                using (XImage image = XImage.FromFile(path_img))
                {
                    // Height keeps the image aspect ratio; for a 1598x1198 image, w=1598 gives
                    // h=1198.
                    int h = (int)((double)w / image.PixelWidth * image.PixelHeight);

                    page.Width = XUnit.FromPoint(w);
                    page.Height = XUnit.FromPoint(h);

                    XGraphics gfx = XGraphics.FromPdfPage(page);
                    // Pen and font sizes scale with w against 7633: at w=7633 the pen is 5 points
                    // and the font 80, at w=1598 the font is about 16.7.
                    XPen pen = new XPen(XColors.DarkBlue, 5 * w / 7633);

                    double h_font = 80 * w / 7633;
                    XFont font = new XFont("Arial Narrow", h_font);
                    string str = "Date: " + DateTime.Now.ToString("yyyy-MM-dd");
                    // The date sits in the right-most tenth of the page, 5% down from the top.
                    XRect r = new XRect(w * 0.9, h * 0.05, w * 0.1, h_font);
                    XStringFormat format = XStringFormats.CenterLeft;
                    gfx.DrawString(str, font, XBrushes.Black, r, format);



                    // The frame runs from 2.1% to 98.1% across and 3% to 99% down, so it surrounds
                    // the image at 2.5%-97.5% and 4%-99%. The image is drawn afterwards and covers
                    // the frame where their bottom edges meet at 99%.
                    gfx.DrawRectangle(pen, w * 0.021, h * 0.03, w * 0.96, h * 0.96);
                    gfx.DrawImage(image, w * 0.025, h * 0.04, w * 0.95, h * 0.95);
                }
                document.Save(path_file);
            }
            file.Close();
            // The using block has already disposed the XImage, releasing the PNG before it is
            // deleted.
            File.Delete(path_img);

            System.Windows.Input.Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Replots the zone view with the new level, then resets the progress bar to zero.
        /// </summary>
        private void cmbPlotLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as when the list is cleared, skips the replot.
            if (cmbPlotLevel.SelectedItem == null) return;
            lblStatus.Text = "Plotting per new option...";

            ShowPlot_forZoneView();

            pbProgress.Value = 0;
            lblStatus.Text = "Plotting completed.";
        }
        private void cmbPlotSection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbPlotSection.SelectedItem == null) return;
            var vsection = cmbPlotSection.SelectedItem as VSection;
            lblStatus.Text = "Plotting per new option...";

            ShowPlot_forZoneView();
            pbProgress.Value = 0;
            lblStatus.Text = "Plotting completed.";
        }
        private void mnuViewISO_Click(object sender, RoutedEventArgs e)
        {
            // The ISO panel follows the menu check state: shown when checked, collapsed otherwise.
            if (mnuViewISO.IsChecked) grdViewISO.Visibility = Visibility.Visible;
            else grdViewISO.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Fills the support text boxes in one of three ways, chosen by how many supports are
        /// selected. When no supports are selected, or none has an sPDF, the four fields are
        /// blanked and txtISO is left as it was.
        /// </summary>
        public void Show_Support_Info()
        {
            // Only selected supports that carry an sPDF count here, so sPDFs can be shorter than
            // SUPPs.
            var sPDFs = SUPP_3DMs.Where(r => r.IsSelected && r.sPDF != null).Select(r => (SPDF)r.sPDF).ToList();
            var SUPPs = SUPP_3DMs.Where(r => r.IsSelected).ToList();
            var opts = sPDFs.Select(r => new { r.Name_sPDF, r.STRESSFILE });
            if (SUPPs.Count() == 0 || sPDFs.Count() == 0)
            {
                txtSuppNPS.Text = "";
                txtSuppEast.Text = "";
                txtSuppNorth.Text = "";
                txtSuppEL.Text = "";
            }
            else if (SUPPs.Count() == 1)
            {
                var SUPP = SUPP_3DMs.Where(r => r.IsSelected).First();
                // The lone support's coordinates come from the first sPDF's report, matched on
                // node; a missing row leaves every coordinate field blank.
                var sRpt = sPDFs[0].sReport;
                var COOR = sRpt.CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == SUPP.NODE);

                txtISO.Text = sPDFs[0].Name_sPDF;
                var s = SUPP.OD.NPSFROMOD(EL_PRITERO.UNIT_L);
                // An empty NPS string falls back to the raw OD: whole numbers in mm, e.g. 168.3
                // shows "168 mm", and one decimal in other units.
                if (s == "")
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.mm) s = SUPP.OD.ToString("0") + " " + EL_PRITERO.UNIT_L.ToString();
                    else s = SUPP.OD.ToString("0.0") + " " + EL_PRITERO.UNIT_L.ToString();
                }
                txtSuppNPS.Text = s;
                // With north along -X, east is -Z and north is -X; otherwise east is X and north
                // is -Z. Elevation is Y in both cases.
                if (NorthDir == "-X")
                {
                    // Inch units are formatted with ToShowFtInch(2); other units show whole
                    // numbers.
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                    {
                        txtSuppEast.Text = COOR != null ? (COOR.COOR_Z * -1).ToShowFtInch(2) : "";
                        txtSuppNorth.Text = COOR != null ? (COOR.COOR_X * -1).ToShowFtInch(2) : "";
                    }
                    else
                    {
                        txtSuppEast.Text = COOR != null ? (COOR.COOR_Z * -1).ToString("0") : "";
                        txtSuppNorth.Text = COOR != null ? (COOR.COOR_X * -1).ToString("0") : "";
                    }
                }
                else
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                    {
                        txtSuppEast.Text = COOR != null ? (COOR.COOR_X).ToShowFtInch(2) : "";
                        txtSuppNorth.Text = COOR != null ? (COOR.COOR_Z * -1).ToShowFtInch(2) : "";
                    }
                    else
                    {
                        txtSuppEast.Text = COOR != null ? (COOR.COOR_X).ToString("0") : "";
                        txtSuppNorth.Text = COOR != null ? (COOR.COOR_Z * -1).ToString("0") : "";
                    }
                }
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                {
                    txtSuppEL.Text = COOR != null ? COOR.COOR_Y.ToShowFtInch(2) : "";
                }
                else
                {
                    txtSuppEL.Text = COOR != null ? COOR.COOR_Y.ToString("0") : "";
                }
                return;
            }
            else
            {
                // With several supports, the ISO name is shown only when all share one name, and
                // coordinates always read "Various".
                var isos = sPDFs.Select(r => r.Name_sPDF).Distinct().ToList();
                if (isos.Count() == 1) txtISO.Text = isos[0];
                else txtISO.Text = "Various";
                // NPS values are compared as text, so one shared string is shown once.
                var npss = SUPPs.Select(r => r.OD.NPSFROMOD(EL_PRITERO.UNIT_L)).Distinct().ToList();
                if (npss.Count() == 1) {
                    if(npss[0] != "") txtSuppNPS.Text = npss[0];
                    else
                    {
                        string s;
                        // All supports gave an empty NPS here, and the fallback shows the OD of
                        // the first one.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.mm) s = SUPPs[0].OD.ToString("0") + " " + EL_PRITERO.UNIT_L.ToString();
                        else s = SUPPs[0].OD.ToString("0.0") + " " + EL_PRITERO.UNIT_L.ToString();
                        txtSuppNPS.Text = s;
                    }
                }
                else txtSuppNPS.Text = "Various";
                txtSuppEast.Text = "Various";
                txtSuppNorth.Text = "Various";
                txtSuppEL.Text = "Various";
                return;
            }
        }
        private void ReportProgress(object sender, ProgressReportModel e)
        {
            //Showing progress  
            pbProgress.Value = e.PercentageComplete;
        }

        /// <summary>
        /// Gathers displacement rows for the FROM and TO nodes of selected elements in EL_3DMs and
        /// EL_PRITEROHs and for the nodes of selected supports. Items whose sPDF is not in SelsPDFs
        /// add nothing.
        /// </summary>
        private void Show_Displacements_Data()
        {
            var strs = new List<DISPLACEMENTS_TBL>();
            // Anonymous types compare by value, so Union and Distinct query each (sPDF, node) pair
            // once, even when two elements share an end node.
            var els = EL_3DMs.Where(r => r.IsSelected).Select(r => new { r1 = (object)r.sPDF, r2 = r.EL_FROM }).Union(EL_3DMs.Where(r => r.IsSelected).Select(r => new { r1 = (object)r.sPDF, r2 = r.EL_TO })).Distinct();
            foreach (var r1 in els)
            {
                var sPDF = SelsPDFs.FirstOrDefault(r => r.Equals(r1.r1));
                if (sPDF != null) strs.AddRange(sPDF.sReport.DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.r2));
            }
            var els1 = EL_PRITEROHs.Where(r => r.IsSelected).Select(r => new { r1 = (object)r.sPDF, r2 = r.EL_FROM }).Union(EL_PRITEROHs.Where(r => r.IsSelected).Select(r => new { r1 = (object)r.sPDF, r2 = r.EL_TO })).Distinct();
            foreach (var r1 in els1)
            {
                var sPDF = SelsPDFs.FirstOrDefault(r => r.Equals(r1.r1));
                if (sPDF != null) strs.AddRange(sPDF.sReport.DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.r2));
            }
            var supps = SUPP_3DMs.Where(r => r.IsSelected).Select(r => new { r1 = (object)r.sPDF, r2 = r.NODE }).Distinct();
            foreach (var r2 in supps)
            {
                // Like elements, supports whose sPDF is not in SelsPDFs add nothing to the list.
                var sPDF = SelsPDFs.FirstOrDefault(r => r.Equals(r2.r1));
                if (sPDF != null) strs.AddRange(sPDF.sReport.DISPLACEMENTS_TBLs.Where(r => r.NODE == r2.r2));
            }
            // Distinct removes a row reached through both an element and a support; the group box
            // is hidden when no rows remain.
            grdDisplacements.ItemsSource = strs.Distinct().OrderBy(r => r.NODE);
            if (grdDisplacements.Items.Count == 0) grpDisplacements.Visibility = Visibility.Collapsed;
            else grpDisplacements.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// ApplyTemplate builds the template's visual tree before it is walked. The code expects a
        /// Grid holding a ToggleButton whose first child is a Border; if any step differs, it
        /// returns without changing anything.
        /// </summary>
        private void SetComboBoxBackground(ComboBox comboBox, System.Windows.Media.Brush brush)
        {
            comboBox.ApplyTemplate();
            var grid = VisualTreeHelper.GetChild(comboBox, 0) as Grid;
            if (grid == null) return;

            var toggleButton = grid.Children.OfType<ToggleButton>().FirstOrDefault();
            if (toggleButton == null) return;

            toggleButton.ApplyTemplate();
            var border = VisualTreeHelper.GetChild(toggleButton, 0) as Border;
            if (border == null) return;
            border.Background = brush;
        }
    }
}
