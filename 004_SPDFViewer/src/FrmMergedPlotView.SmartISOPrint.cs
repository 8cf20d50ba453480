/*
 * Picks which SPDF records belong to a module's area, redraws the ISO image pane when the
 * smart-ISO menu toggles, shades rows of the loads grid, and exports each plot level of the 3D
 * viewport into a multi-page PDF. Selection filters the shared sPDFs collection and can rewrite
 * the bounds and level list of the ModuleDefineTable it is given. The export steps through
 * cmbPlotLevel indices and waits for the dispatcher to go idle after each change. Only then does
 * it capture MainViewPort as a PNG and place it on a new PDF page.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MenuStrip = System.Windows.Controls.Menu;

using WIN = System.Windows;
using Image = System.Windows.Controls.Image;
using System.Threading.Tasks;
using Color = System.Windows.Media.Color;
using DrawingColor = System.Drawing.Color;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;

namespace SPDFViewer
{
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// Returns a de-duplicated list chosen by one of three rules: a name prefix when
        /// isCoordinates is false, a module-name match when _mOduleBreakOption is 0, and otherwise
        /// a spatial test against mdTbl's box. The last two may overwrite mdTbl's bounds, so
        /// callers see an updated table afterwards.
        /// </summary>
        private List<SPDF> GetSelectedsPDFsAsync(int _mOduleBreakOption, ModuleDefineTable mdTbl, bool isCoordinates)
        {
            List<SPDF> sPDFs_selected = new List<SPDF>();
            if (!isCoordinates)
                sPDFs_selected = sPDFs.Where(r => r.IsLatest && r.IsStressed && r.Name_sPDF2.StartsWith(mdTbl.StartsWithKeyWord)).ToList();
            else
            {
                if (_mOduleBreakOption == 0)
                {
                    sPDFs_selected = sPDFs.Where(r => r.IsLatest && r.MODULE.ToUpper() == mdTbl.Name.ToUpper()).ToList();
                    // The margin depends on the length unit, and elevation gets twice the margin.
                    // In metres, a minimum EAST1 of 100 gives East1 = 80, and a minimum EL1 of 100
                    // gives EL1 = 60.
                    int extension = EL_PRITERO.UNIT_L == Unit_Ls.m ? 20 : 500;
                    // Min and Max throw InvalidOperationException if no latest record matches the
                    // module name.
                    mdTbl.East1 = sPDFs_selected.Min(r => r.VBox.EAST1).ToInt32() - extension;
                    mdTbl.East2 = sPDFs_selected.Max(r => r.VBox.EAST2).ToInt32() + extension;
                    mdTbl.North1 = sPDFs_selected.Min(r => r.VBox.NORTH1).ToInt32() - extension;
                    mdTbl.North2 = sPDFs_selected.Max(r => r.VBox.NORTH2).ToInt32() + extension;
                    mdTbl.EL1 = sPDFs_selected.Min(r => r.VBox.EL1).ToInt32() - 2 * extension;
                    mdTbl.EL2 = sPDFs_selected.Max(r => r.VBox.EL2).ToInt32() + 2 * extension;
                }
                else
                {
                    double extension = EL_PRITERO.UNIT_L == Unit_Ls.m ? 10 : 250;
                    // Equal EL1 and EL2 mean no elevation range is set. A range is then taken from
                    // every record in sPDFs, not only the latest, padded by four margins. The
                    // Count() guard keeps Min from throwing on an empty collection.
                    if (mdTbl.EL1 == mdTbl.EL2 && sPDFs.Count() > 0)
                    {
                        mdTbl.EL1 = sPDFs.Min(r => r.VBox.EL1).ToInt32() - 4 * extension;
                        mdTbl.EL2 = sPDFs.Max(r => r.VBox.EL2).ToInt32() + 4 * extension;
                    }
                    // Skewed modules rely only on mdTbl's own VBox overlap, with no plan margin
                    // and no overlap-ratio threshold.
                    if (mdTbl.IsSkewed)
                    {
                        foreach (var r in sPDFs.Where(r => r.IsLatest && r.IsStressed))
                        {
                            if (mdTbl.VBox.GetOverWrappedVolWith(r.VBox) > 0)
                            {
                                sPDFs_selected.Add(r);
                            }
                        }
                    }
                    else
                    {
                        // Only the plan rectangle is padded; the elevation range is used as stored
                        // unless recomputed below.
                        double east1_ = mdTbl.East1 - extension;
                        double east2_ = mdTbl.East2 + extension;
                        double north1_ = mdTbl.North1 - extension;
                        double north2_ = mdTbl.North2 + extension;
                        double el1_ = mdTbl.EL1;
                        double el2_ = mdTbl.EL2;
                        // A per-module-table origin with fewer than three levels discards those
                        // levels and derives the elevation span from all records.
                        if (mdTbl.ModuleOrgin == ModuleOrigins.PerModuleTable && mdTbl.ELs.Count() < 3 && sPDFs.Count() > 0)
                        {
                            mdTbl.ELs.Clear();
                            mdTbl.EL1 = sPDFs.Min(r => r.VBox.EL1).ToInt32() - 4 * extension;
                            mdTbl.EL2 = sPDFs.Max(r => r.VBox.EL2).ToInt32() + 4 * extension;
                            el1_ = mdTbl.EL1; el2_ = mdTbl.EL2;
                        }
                        VBOX vBOX = new VBOX(NorthDir, east1_, east2_, north1_, north2_, el1_, el2_);
                        // Keeps records whose shared volume is more than 1% of the smaller box.
                        // For example, with a smaller volume of 1000, the overlap must exceed 10.
                        sPDFs_selected = sPDFs.Where(r => r.IsLatest && r.IsStressed && vBOX.GetOverWrappedVolWith(r.VBox) > 0 && (vBOX.GetOverWrappedVolWith(r.VBox) / Math.Min(vBOX.Volumn, r.VBox.Volumn) > 0.01)).ToList();
                        // s1 to s4 add latest records that have one plan corner strictly inside
                        // the padded rectangle. These tests ignore elevation and IsStressed.
                        var s1 = sPDFs.Where(r => r.IsLatest && r.VBox.EAST1 > east1_ && r.VBox.EAST1 < east2_ && r.VBox.NORTH1 > north1_ && r.VBox.NORTH1 < north2_);
                        sPDFs_selected.AddRange(s1);
                        var s2 = sPDFs.Where(r => r.IsLatest && r.VBox.EAST1 > east1_ && r.VBox.EAST1 < east2_ && r.VBox.NORTH2 > north1_ && r.VBox.NORTH2 < north2_);
                        sPDFs_selected.AddRange(s2);
                        var s3 = sPDFs.Where(r => r.IsLatest && r.VBox.EAST2 > east1_ && r.VBox.EAST2 < east2_ && r.VBox.NORTH1 > north1_ && r.VBox.NORTH1 < north2_);
                        sPDFs_selected.AddRange(s3);
                        var s4 = sPDFs.Where(r => r.IsLatest && r.VBox.EAST2 > east1_ && r.VBox.EAST2 < east2_ && r.VBox.NORTH2 > north1_ && r.VBox.NORTH2 < north2_);
                        sPDFs_selected.AddRange(s4);
                        sPDFs_selected = sPDFs_selected.Distinct().ToList();
                        // s5 and s6 add records with one east edge inside the east range that span
                        // the whole north range. s7 and s8 do the same with north and east
                        // swapped. Together they catch records that cross the box without a corner
                        // inside it.
                        var s5 = sPDFs.Where(r => r.IsLatest && r.VBox.EAST1 > east1_ && r.VBox.EAST1 < east2_ && r.VBox.NORTH1 < north1_ && r.VBox.NORTH2 > north2_);
                        sPDFs_selected.AddRange(s5);
                        var s6 = sPDFs.Where(r => r.IsLatest && r.VBox.EAST2 > east1_ && r.VBox.EAST2 < east2_ && r.VBox.NORTH1 < north1_ && r.VBox.NORTH2 > north2_);
                        sPDFs_selected.AddRange(s6);
                        var s7 = sPDFs.Where(r => r.IsLatest && r.VBox.EAST1 < east1_ && r.VBox.EAST2 > east2_ && r.VBox.NORTH1 > north1_ && r.VBox.NORTH1 < north2_);
                        sPDFs_selected.AddRange(s7);
                        var s8 = sPDFs.Where(r => r.IsLatest && r.VBox.EAST1 < east1_ && r.VBox.EAST2 > east2_ && r.VBox.NORTH2 > north1_ && r.VBox.NORTH2 < north2_);
                        sPDFs_selected.AddRange(s8);
                    }

                }
            }
            // A second Distinct removes duplicates that s5 to s8 can add after the earlier pass.
            sPDFs_selected = sPDFs_selected.Distinct().Select(r => r).ToList();
            return sPDFs_selected;
        }

        /// <summary>
        /// Acts only while the ISO view is enabled. With the full-screen form open, the reload goes
        /// there. Otherwise the embedded grid is shown and the PDF is loaded into imgPDF, and the
        /// path and mode are remembered. With no current record, the image is cleared.
        /// </summary>
        public void mnuSmartISO_Click(object sender, RoutedEventArgs e)
        {
            if (mnuViewISO.IsChecked)
            {
                if (sPDF != null)
                {
                    if (FrmViewISO != null && chkFullScreen.IsChecked == true)
                        FrmViewISO.Reloadpdf(sPDF, mnuSmartISO.IsChecked);
                    else
                    {

                        if (grdViewISO.Visibility == Visibility.Collapsed)
                            grdViewISO.Visibility = Visibility.Visible;

                        SPDF.Loadpdf(imgPDF, sPDF.Path_sPDF, mnuSmartISO.IsChecked, sPDF.IsC2ISO, sPDF.IsWithDesignISO);
                        path_sPDF = sPDF.Path_sPDF;
                        isViewC2ISO = mnuSmartISO.IsChecked;
                    }
                }
                else
                {
                    imgPDF.Source = null;
                }
            }
        }
        /// <summary>
        /// Runs once row containers exist. "MAX" case rows are painted light gray and all others
        /// white. Rows with no generated container are skipped.
        /// </summary>
        private void grdLoads_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (grdLoads.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                foreach (var item in grdLoads.Items)
                {
                    if ((item as LOADS_TBL).CASE == "MAX")
                    {
                        DataGridRow dataGridRow = (DataGridRow)grdLoads.ItemContainerGenerator.ContainerFromItem(item);
                        if (dataGridRow != null)
                            dataGridRow.Background = Brushes.LightGray;
                    }
                    else
                    {
                        DataGridRow dataGridRow = (DataGridRow)grdLoads.ItemContainerGenerator.ContainerFromItem(item);
                        if (dataGridRow != null)
                            dataGridRow.Background = Brushes.White;
                    }
                }
            }
        }

        /// <summary>
        /// The selection change runs synchronously on the UI thread. Completion is then queued at
        /// ContextIdle, which runs after layout and rendering, so an awaiting caller captures the
        /// updated viewport.
        /// </summary>
        private Task RenderAsync(int ii)
        {
            var t= new TaskCompletionSource<object>();
            Dispatcher.Invoke(() => 
            {
                cmbPlotLevel.SelectedIndex = ii;
                Dispatcher.BeginInvoke(new Action(() => {
                    t.TrySetResult(null);                
                }), DispatcherPriority.ContextIdle);
            });
            return t.Task;
        }
        /// <summary>
        /// Writes every plot level as a PNG and as one page of a single PDF, using fixed paths
        /// under C:\temp.
        /// </summary>
        private async void mnuPrintforTest_Click(object sender, RoutedEventArgs e)
        {
            #region Print ISOs to a same pdf

            var path_pdf = "C:\\temp\\test.pdf";
            using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
            {
                // Starts at index 2 when there are more than two levels, skipping the first two;
                // otherwise it starts at 0.
                for (int ii = cmbPlotLevel.Items.Count > 2 ? 2 : 0; ii < cmbPlotLevel.Items.Count; ii++)
                {
                  await  RenderAsync(ii);
                    var path_img = "C:\\Temp\\Test" + ii.ToString() + ".png";
                    // Output is four times the on-screen size, and the DPI of 96 × 4 matches that
                    // scale. A 500-unit-wide viewport yields 1998 pixels.
                    var width = (int)MainViewPort.ActualWidth * 4 - 2;
                    var height = (int)MainViewPort.ActualHeight * 4 - 2;
                    var width_img = width;
                    var bmp = new RenderTargetBitmap(width, height, 96 * 4, 96 * 4, PixelFormats.Pbgra32);
                    bmp.Render(MainViewPort);
                    var pngImage = new PngBitmapEncoder();
                    pngImage.Frames.Add(WIN.Media.Imaging.BitmapFrame.Create(bmp));
                    using (Stream fileStream = File.Create(path_img))
                    {
                        pngImage.Save(fileStream);
                        // Rewinds the stream so XImage reads back the PNG that was just written.
                        fileStream.Position = 0;
                        PdfSharp.Pdf.PdfPage page = document.AddPage();
                        using (PdfSharp.Drawing.XImage img = PdfSharp.Drawing.XImage.FromStream(fileStream))
                        {
                            // Scales height from the image's aspect ratio. Since the bitmap is
                            // width by height pixels, this equals height.
                            var height_img = (int)(width_img / (double)img.PixelWidth * img.PixelHeight);
                            page.Width = width;
                            page.Height = height;
                            PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                            // The image is drawn at 95% size, offset by 4% of its width and
                            // height, on a page sized to the pixel counts.
                            gfx.DrawImage(img, width_img * 0.04, height_img * 0.04, width_img * 0.95, height_img * 0.95);
                        }
                    }
                }

                // Saved only after all pages are added; the using block then disposes the
                // document.
                document.Save(path_pdf);
                MessageBox.Show("Done");
            }
            #endregion
        }
    }
}
