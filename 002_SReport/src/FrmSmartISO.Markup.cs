/*
 * Lets the user place up to four picture insets from the clipboard on canvasDetail, each an Image
 * slot with its own Border and two TextBlocks for name and description, and edit, delete, move or
 * resize them, the last two by mouse drag. The handlers share SelectedImageDetail with its
 * SelectedBorderDetail, SelectedNameDetail and SelectedDescDetail, plus DragInProgress,
 * MouseHitType and LastPoint. Those fields are set by one handler and read or cleared by the next.
 * Saving renders grdMain to a PNG, places it on an A3 landscape PDF page with an optional north
 * symbol, merges that page into the shown sPDF and moves on to the next drawing not yet done. A
 * checkbox redraws coordinate texts, and a test handler checks whether two chosen texts overlap.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Path = System.IO.Path;



namespace S_Report
{
    /// <summary>
    /// FrmSmartISO.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSmartISO : Window
    {
        #region DETAIL

        private void canvasDetail_MouseMove(object sender, MouseEventArgs e)
        {
            // When no drag is running, a move only tests what is under the pointer: it picks the
            // slot, the hit type and the highlight that a later drag will use.
            if (!DragInProgress)
            {
                // See if we're over an image.
                SelectedImageDetail = GetHitImageDetail(Mouse.GetPosition(canvasDetail));
                if (SelectedImageDetail != null)
                {
                    // See what kind of hit we've got.
                    MouseHitType = SetHitType(SelectedImageDetail, Mouse.GetPosition(canvasDetail));
                    // GetHitImageDetail has just set SelectedBorderDetail to the border of the
                    // image under the mouse.
                    SelectedBorderDetail.BorderBrush = Brushes.Yellow;
                }
                else
                {
                    // Off every image no edge or corner is active, and all four borders go back to
                    // blue.
                    MouseHitType = HitType.None;
                    brdDetail1.BorderBrush = Brushes.Blue;
                    brdDetail2.BorderBrush = Brushes.Blue;
                    brdDetail3.BorderBrush = Brushes.Blue;
                    brdDetail4.BorderBrush = Brushes.Blue;
                }
                SetMouseCursor();
            }
            else if (DragInProgress && SelectedImageDetail != null)
            {
                // Picks the border belonging to the dragged slot; any image other than the first
                // three falls through to the fourth.
                Border brd;
                if (SelectedImageDetail == imgDetail1) brd = brdDetail1;
                else if (SelectedImageDetail == imgDetail2) brd = brdDetail2;
                else if (SelectedImageDetail == imgDetail3) brd = brdDetail3;
                else brd = brdDetail4;

                // The height-to-width ratio is read before any change, so corner drags scale both
                // sides by the same factor.
                double aspxyratio = SelectedImageDetail.Height / SelectedImageDetail.Width;
                // We're already dragging. Move the appropriate
                // side(s) to follow the mouse.
                Point pt = Mouse.GetPosition(canvasDetail);
                // The offset is measured from LastPoint, the last position that was applied, not
                // from where the drag started.
                double offsetX = pt.X - LastPoint.X;
                double offsetY = pt.Y - LastPoint.Y;
                double new_left = Canvas.GetLeft(SelectedImageDetail);
                double new_top = Canvas.GetTop(SelectedImageDetail);
                double new_width = SelectedImageDetail.Width;
                double new_height = SelectedImageDetail.Height;
                // Body moves the image. Corner hits resize it and keep its proportions, with the
                // height always derived from the new width. Edge hits L, R, B and T change one
                // dimension only, so they can distort the picture.
                switch (MouseHitType)
                {
                    case HitType.Body:
                        new_left += offsetX;
                        new_top += offsetY;
                        break;
                    // Upper-left example: ratio 0.5 and offsetX 10 give left +10, top +5 and width
                    // −10, so height falls by 5 and the lower-right corner stays fixed.
                    case HitType.UL:
                        new_left += offsetX;
                        new_top += offsetX * aspxyratio;
                        new_width -= offsetX;
                        new_height = new_width * aspxyratio;
                        break;
                    // The top moves up by as much as the height grows, so the bottom edge stays in
                    // place while the right edge follows the mouse.
                    case HitType.UR:
                        new_top -= offsetX * aspxyratio;
                        new_width += offsetX;
                        new_height = new_width * aspxyratio;
                        break;
                    case HitType.LR:
                        new_width += offsetX;
                        new_height = new_width * aspxyratio;
                        break;
                    case HitType.LL:
                        new_left += offsetX;
                        new_width -= offsetX;
                        new_height = new_width * aspxyratio;
                        break;
                    case HitType.L:
                        new_left += offsetX;
                        new_width -= offsetX;
                        break;
                    case HitType.R:
                        new_width += offsetX;
                        break;
                    case HitType.B:
                        new_height += offsetY;
                        break;
                    case HitType.T:
                        new_top += offsetY;
                        new_height -= offsetY;
                        break;
                }
                // Don't use negative sizes.
                if ((new_width > 0) && (new_height > 0))
                {
                    // A step that would leave zero or negative size is dropped entirely, and
                    // LastPoint is kept, so the next move's offset still counts from the last good
                    // point.
                    Canvas.SetLeft(SelectedImageDetail, new_left);
                    Canvas.SetTop(SelectedImageDetail, new_top);
                    SelectedImageDetail.Width = new_width;
                    SelectedImageDetail.Height = new_height;

                    // Keeps the border, name and description attached to the image after it moves
                    // or resizes. LastPoint advances only after the new geometry is applied.
                    SetBordernTextLocation();
                    LastPoint = pt;
                }
            }
        }

        // Stop dragging.
        private void canvasDetail_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // After release, the next MouseMove goes back to hover testing instead of moving the
            // image.
            DragInProgress = false;
        }

        /// <summary>
        /// Maps one of the four detail images to its border, name TextBlock and description
        /// TextBlock. Any other image, including null, yields null for all three.
        /// </summary>
        private void GetSelectedBordernText(Image img, out Border brd, out TextBlock tBlock1, out TextBlock tBlock2)
        {
            if (img == imgDetail1)
            { brd = brdDetail1; tBlock1 = txtDetailName1; tBlock2 = txtDetailDesc1; }
            else if (img == imgDetail2)
            { brd = brdDetail2; tBlock1 = txtDetailName2; tBlock2 = txtDetailDesc2; }
            else if (img == imgDetail3)
            { brd = brdDetail3; tBlock1 = txtDetailName3; tBlock2 = txtDetailDesc3; }
            else if (img == imgDetail4)
            { brd = brdDetail4; tBlock1 = txtDetailName4; tBlock2 = txtDetailDesc4; }
            else
            {brd = null; tBlock1 = null; tBlock2 = null; }
        }
        /// <summary>
        /// Frames the selected image with its border 2 units outside on every side and centres both
        /// text lines below it. Example: an image at (100,50) sized 200×150 gives a border at
        /// (98,48) sized 204×154. A name 60 wide gets left 100+0.5×(200−60)=170 and top
        /// 50+150+3=203, and the description goes 12 lower, at 215. Centring uses ActualWidth, the
        /// width measured at the last layout pass.
        /// </summary>
        private void SetBordernTextLocation()
        {
            // Also refreshes the three Selected…Detail fields, so callers can use them right after
            // this call.
            if (SelectedImageDetail == null) return;
            GetSelectedBordernText(SelectedImageDetail, out SelectedBorderDetail, out SelectedNameDetail, out SelectedDescDetail);

            double img_left = Canvas.GetLeft(SelectedImageDetail);
            double img_top = Canvas.GetTop(SelectedImageDetail);

            Canvas.SetLeft(SelectedBorderDetail, img_left - 2);
            Canvas.SetTop(SelectedBorderDetail, img_top - 2);
            SelectedBorderDetail.Width = SelectedImageDetail.Width + 4;
            SelectedBorderDetail.Height = SelectedImageDetail.Height + 4;

            Canvas.SetLeft(SelectedNameDetail, img_left + 0.5 * (SelectedImageDetail.Width - SelectedNameDetail.ActualWidth));
            Canvas.SetTop(SelectedNameDetail, img_top + (SelectedImageDetail.Height + 3));

            Canvas.SetLeft(SelectedDescDetail, img_left + 0.5 * (SelectedImageDetail.Width - SelectedDescDetail.ActualWidth));
            Canvas.SetTop(SelectedDescDetail, img_top + (SelectedImageDetail.Height + 12 + 3));
        }
        private void cmforMainViewPort_Add_Detail_Click(object sender, RoutedEventArgs e)
        {
            // The first slot not shown is used (hidden by ResetDetail or collapsed by a delete). If
            // all four are visible, SelectedImageDetail keeps its earlier value; it is null only if
            // that value was cleared before.
            if (imgDetail1.Visibility != Visibility.Visible) SelectedImageDetail = imgDetail1;
            else if (imgDetail2.Visibility != Visibility.Visible) SelectedImageDetail = imgDetail2;
            else if (imgDetail3.Visibility != Visibility.Visible) SelectedImageDetail = imgDetail3;
            else if (imgDetail4.Visibility != Visibility.Visible) SelectedImageDetail = imgDetail4;

            // The slot, its border and its texts become visible before the editor opens, and they
            // are collapsed again if the editor is cancelled.
            if (Clipboard.ContainsImage() && SelectedImageDetail != null)
            {
                SelectedImageDetail.Visibility = Visibility.Visible;

                GetSelectedBordernText(SelectedImageDetail, out SelectedBorderDetail, out SelectedNameDetail, out SelectedDescDetail);

                SelectedBorderDetail.Visibility = Visibility.Visible;
                SelectedNameDetail.Visibility = Visibility.Visible;
                SelectedDescDetail.Visibility = Visibility.Visible;

                var bitmapImageSource = Clipboard.GetImage();
                // The number taken from the end of the slot's name plus 64 becomes a character
                // code, so slot 1 gives 65, 'A', and the default name is "DETAIL A".
                DETAIL_3D detData = new DETAIL_3D(wsPDF.Name_sPDFID, $"DETAIL {Convert.ToChar( SelectedImageDetail.Name.Right(1).ToInt32() + 64)}", bitmapImageSource);
                bool isNew = true;
                // Node numbers of this report's coordinate table, sorted ascending, are handed to
                // the editor. Duplicates are kept.
                List<int> node_ints = wsPDF.sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList().OrderBy(r => r).Select(r => r).ToList();
                
                frmDetailEditor frmDetaildat = new frmDetailEditor(isNew, detData, node_ints);
                frmDetaildat.ShowDialog();

                // The detail enters the shared DETAILS_3Ds list and the slot gets its picture only
                // when the editor reports OK.
                if (frmDetaildat.IsOK)
                {
                    // detail data gets in after adding
                    DETAIL_3D.DETAILS_3Ds.Add(detData);
                    // source is set here.
                    SelectedImageDetail.Source = bitmapImageSource;
                    // Shrinks the slot to the clipboard image's proportions within its current
                    // box. A 200×200 slot with a 400×200 image (ratio 0.5 < 1) becomes 200×100;
                    // with a 200×400 image (ratio 2) the else branch gives 100×200.
                    double src_assratio = bitmapImageSource.Height / bitmapImageSource.Width;
                    double dst_assratio = SelectedImageDetail.Height / SelectedImageDetail.Width;
                    if (dst_assratio > src_assratio)
                    {
                        SelectedImageDetail.Height = src_assratio * SelectedImageDetail.Width;
                    }
                    else
                    {
                        SelectedImageDetail.Width = SelectedImageDetail.Height/ src_assratio;
                    }
                    // Called before the texts are filled, so centring uses the text blocks' widths
                    // from the previous layout.
                    SetBordernTextLocation();
                    SelectedNameDetail.Text = detData.Name_Detail;
                    SelectedDescDetail.Text = detData.Desc_Detail;
                    
                }
                else
                {
                    // A cancelled add leaves the slot collapsed, so the next add picks the same
                    // slot again.
                    SelectedImageDetail.Visibility = Visibility.Collapsed;
                    SelectedBorderDetail.Visibility = Visibility.Collapsed;
                    SelectedNameDetail.Visibility = Visibility.Collapsed;
                    SelectedDescDetail.Visibility = Visibility.Collapsed;
                }
                // Every selection is cleared, so hovering starts fresh and the next add searches
                // the slots again.
                SelectedImageDetail = null;
                SelectedBorderDetail = null;
                SelectedNameDetail = null;
                SelectedDescDetail = null;
            }
            else
            {
                if (!Clipboard.ContainsImage())
                {
                    // The clipboard check comes first, so an empty clipboard reports that even
                    // when all four slots are in use.
                    MessageBox.Show("Clipboard is empty", "No Image", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else if (SelectedImageDetail == null)
                {
                    MessageBox.Show("Detail can be added maximum four(4).", "Details have reached maximum.", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        private void cmforMainViewPort_Delete_Detail_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag carries the Image to delete; null means there is nothing to act
            // on.
            if (cmforMainViewPort_Delete_Detail.Tag == null) return;

            SelectedImageDetail = (Image)cmforMainViewPort_Delete_Detail.Tag;

            GetSelectedBordernText(SelectedImageDetail, out SelectedBorderDetail, out SelectedNameDetail, out SelectedDescDetail);

            // The name shown under the image is the key used to find the stored detail below.
            MessageBoxResult dialogResult = MessageBox.Show("Do you want to delete [" + SelectedNameDetail.Text + "]?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            // Cancelling leaves the detail, its slot and the Tag unchanged.
            if (dialogResult != MessageBoxResult.OK) return;

            // delete 

            DETAIL_3D.DETAILS_3Ds.RemoveAll(r => r.Name_SPDFID == wsPDF.Name_sPDFID && r.Name_Detail == SelectedNameDetail.Text);

            // The slot is hidden and emptied instead of removed, so a later add can reuse it.
            SelectedImageDetail.Visibility = Visibility.Collapsed;
            SelectedImageDetail.Source = null;
            SelectedImageDetail = null;

            SelectedBorderDetail.Visibility = Visibility.Collapsed;
            SelectedBorderDetail = null;

            SelectedNameDetail.Visibility = Visibility.Collapsed;
            // Texts are cleared so a reused slot does not show the old name before the editor
            // fills it.
            SelectedNameDetail.Text = "";
            SelectedNameDetail = null;

            SelectedDescDetail.Visibility = Visibility.Collapsed;
            SelectedDescDetail.Text = "";
            SelectedDescDetail = null;

            // Clearing the Tag makes a second click on Delete do nothing until the Tag is set
            // again.
            cmforMainViewPort_Delete_Detail.Tag = null;
        }
        private void cmforMainViewPort_Edit_Detail_Click(object sender, RoutedEventArgs e)
        {
            if (cmforMainViewPort_Edit_Detail.Tag == null) return;

            SelectedImageDetail = (Image)cmforMainViewPort_Edit_Detail.Tag;

            GetSelectedBordernText(SelectedImageDetail, out SelectedBorderDetail, out SelectedNameDetail, out SelectedDescDetail);

            // First throws InvalidOperationException when no detail of this sPDF carries the shown
            // name. With several matches, only the first is edited.
            DETAIL_3D detData = DETAIL_3D.DETAILS_3Ds
                .Where(r => r.Name_SPDFID == wsPDF.Name_sPDFID && r.Name_Detail == SelectedNameDetail.Text)
                .First();
            bool isNew = false;
            List<int> node_ints = wsPDF.sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList().OrderBy(r => r).Select(r => r).ToList();
            // With isNew false, the editor receives the stored DETAIL_3D object itself, the one
            // held in DETAILS_3Ds.
            frmDetailEditor frmDetaildat = new frmDetailEditor(isNew, detData, node_ints);
            
            frmDetaildat.ShowDialog();

            if (frmDetaildat.IsOK)
            {
                // Name and description are refreshed, as on add, so the next edit or delete finds
                // the detail under the name the editor gave it.
                SetBordernTextLocation();
                SelectedNameDetail.Text = detData.Name_Detail;
                SelectedDescDetail.Text = detData.Desc_Detail;
            }

            // Cleared whether or not the edit was confirmed.
            cmforMainViewPort_Edit_Detail.Tag = null;
        }

        #endregion
        #region EVEN HANDLERS
        private void chkAutoRelocationforNext_Click(object sender, RoutedEventArgs e)
        {
            // Value is read directly, so the checkbox is taken to be two-state and never null.
            IsAutoRelocationforNext = chkAutoRelocationforNext.IsChecked.Value;
            if (chkAutoRelocationforNext.IsChecked.GetValueOrDefault())
            {
                // Turning the option on runs the relocation at once, through the same handler as
                // the button with null arguments. Turning it off only stores the flag.
                cmdDoRelocation_Click(null, null);
            }
        }


        /// <summary>
        /// Saves the drawing as shown (viewport, title strip and design data) as one A3 landscape
        /// page into the shown sPDF as its Smart ISO, then shows the next chosen drawing not yet
        /// done, or closes the window when all are done.
        /// </summary>
        private void cmdSaveSmartISO_Click(object sender, RoutedEventArgs e)
        {
            // Without a shown sPDF there is nothing to save.
            if (wsPDF == null) return;
            // The merge tells nobody when it fails, so a locked sPDF stops here and stays not done.
            if (MyFunctions.IsFileExistsAndInUsebyOther(wsPDF.Path_sPDF))
            {
                // The check runs before any rendering, so nothing is written or deleted for a
                // locked file.
                MessageBox.Show("Please close the file, [" + Path.GetFileName(wsPDF.Path_sPDF) + "] from other software and try again.", "Information", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            // The temporary PNG and PDF go to the temp folder with a leading underscore, e.g.
            // "_ISO-001.png", and are deleted once used.
            string path_img = Path.Combine(Path.GetTempPath(), "_" + wsPDF.Name_sPDF2 + ".png");
            string path_pdf = Path.ChangeExtension(path_img, ".pdf");
            // DPI is 96 times the resolution, so the bitmap keeps the layout and gains pixels. The
            // grid is drawn through a VisualBrush, so its place in the window does not shift it.
            double w = grdMain.ActualWidth, h = grdMain.ActualHeight;
            // Example: a 1000×700 grid at resolution 2 gives a 2000×1400 pixel bitmap at 192 DPI.
            var BmpRender = new RenderTargetBitmap((int)(w * smartISOResolution), (int)(h * smartISOResolution), 96 * smartISOResolution, 96 * smartISOResolution, PixelFormats.Pbgra32);
            var drawing = new DrawingVisual();
            using (DrawingContext dc = drawing.RenderOpen())
            {
                // The brush's Viewbox covers the grid's full actual size, so the whole grid is
                // drawn into the rectangle from its own origin.
                dc.DrawRectangle(new VisualBrush(grdMain) { Viewbox = new Rect(0, 0, w, h), ViewboxUnits = BrushMappingMode.Absolute }, null, new Rect(0, 0, w, h));
            }
            BmpRender.Render(drawing);
            var pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(BmpRender));
            // The PNG is written and closed before PdfSharp opens it again by path.
            using (FileStream file = File.Create(path_img)) pngEncoder.Save(file);
            try
            {
                using (PdfDocument document = new PdfDocument())
                {
                    // A3 landscape as the library's blank ISO page; the image keeps its proportions.
                    PdfPage page = document.AddPage();
                    page.Width = XUnit.FromMillimeter(420);
                    page.Height = XUnit.FromMillimeter(297);
                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                    {
                        using (XImage image = XImage.FromFile(path_img))
                        {
                            // Scale k fits the pixel size inside the page in points, using the
                            // smaller ratio. A3 is about 1190.55×841.89 pt; 2000×1400 pixels give
                            // min(0.595, 0.601)=0.595, so the image is drawn 1190.55×833.4 from
                            // the top-left corner.
                            double k = Math.Min(page.Width.Point / image.PixelWidth, page.Height.Point / image.PixelHeight);
                            gfx.DrawImage(image, 0, 0, image.PixelWidth * k, image.PixelHeight * k);
                        }
                        // The north symbol is drawn after the image on the same graphics, so it
                        // sits on top. The page width is passed in points, which places its
                        // margins.
                        if (isMarkUpNorthUsed) AddNorthImage(page, gfx, northDir, northMarkUpSize, page.Width.Point);
                    }
                    document.Save(path_pdf);
                }
            }
            catch (FileNotFoundException ex)
            {
                // The north symbol image is missing: nothing is merged and the drawing stays shown.
                Mouse.OverrideCursor = null;
                // The wait cursor is reset before returning here because the normal reset below is
                // skipped.
                MessageBox.Show(ex.Message + "\r\n" + ex.FileName, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            finally
            {
                // The PNG is deleted whether or not the PDF was built.
                File.Delete(path_img);
            }
            // IsC2ISO is set before the merge, as the C2 ISO job does: this page is a Smart ISO.
            wsPDF.IsC2ISO = false;
            // The temporary one-page PDF is merged into the sPDF and then deleted.
            wsPDF.MergePDFPageintosPDF(wsPDF.IsWithDesignISO, wsPDF.IsC2ISO, path_pdf);
            File.Delete(path_pdf);
            // The write is S-Report's own, so the main window's folder watcher does not report it
            // as a change made outside.
            wsPDF.Date_Watcher = File.GetLastWriteTime(wsPDF.Path_sPDF);
            Mouse.OverrideCursor = null;

            // The drawing counts as done from here on. When any sPDF still passes IsNotDone, the
            // detail slots are reset before the next drawing is shown; otherwise the window
            // closes.
            donesPDFs.Add(wsPDF);
            if (wsPDFs.Any(IsNotDone))
            {
                ResetDetail();
                Show_NextsPDF();
            }
            else Close();
        }

        private void ChkViewCoord_Click(object sender, RoutedEventArgs e)
        {
            // Every coordinate text and its leader line is first removed from both viewports, so
            // re-showing never adds duplicates, and unchecking leaves none.
            IsShowCoordinate = chkViewCoord.IsChecked.Value;
            foreach (var visual in cOOR_3Ds)
            {
                SortViewPort.Children.Remove(visual.T_V3D);
                MainViewPort.Children.Remove(visual.T_V3D);
                if (visual.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Remove(visual.T_V3D.LeaderLine);
                    MainViewPort.Children.Remove(visual.T_V3D.LeaderLine);
                }
            }
            // Show_Coordinates runs only when the box is checked and the sPDF is not a system one,
            // so a system sPDF shows no coordinates even when checked.
            if (chkViewCoord.IsChecked.GetValueOrDefault() && !wsPDF.IsSystemsPDF)
            {
                Show_Coordinates(wsPDF, heightforText);
            }
        }
        #endregion
        #region Test

        private void cmdTestTwoTexts_Click(object sender, RoutedEventArgs e)
        {
            // Collects the text visuals of every annotation list into one list for the overlap
            // test.
            List<TextVisual3D_JS> txts = new List<TextVisual3D_JS>();

            List<DIM_3D> consDim_3Ds;

            foreach (var cont in nODE_3Ds)
            {
                txts.Add(cont.T_V3D);
            }
            foreach (var cont in contText_3Ds)
            {
                txts.Add(cont);
            }
            // Load texts are left out when OptShowLoads is 1.
            if (OptShowLoads != 1)
            {
                foreach (var cont in sLOADS_3Ds)
                {
                    txts.Add(cont.T_V3D);
                }

            }
            foreach (var cont in cOOR_3Ds)
            {
                txts.Add(cont.T_V3D);
            }
            foreach (var cont in dISPL_3Ds)
            {
                foreach (var v3D in cont.T_V3Ds)
                {
                    txts.Add(v3D);
                }
            }
            foreach (var cont in rESTNOTE_3Ds)
            {
                txts.Add(cont.T_V3D);
            }
            foreach (var cont in eLNOTE_3Ds)
            {
                txts.Add(cont.T_V3D);
            }
            // With IsShowAllDims set, the list itself is used; otherwise a filtered copy holds
            // only dimensions with IsforChange.
            consDim_3Ds = dIM_3Ds;
            if (!IsShowAllDims) consDim_3Ds = dIM_3Ds.Where(r => r.IsforChange).ToList();
            foreach (var cont in consDim_3Ds)
            {
                foreach (var v3D in cont.T_V3Ds)
                {
                    txts.Add(v3D);
                }
            }

            TextVisual3D_JS text1 = null;
            TextVisual3D_JS text2 = null;

            // Each search text must match exactly one visual by its start; zero or several matches
            // leave it null.
            var text_1s = txts.Where(r => r.Text.StartsWith("1000mm")).ToList();
            if (text_1s.Count() == 1)
            {
                text1 = text_1s.First();
            }
            var text_2s = txts.Where(r => r.Text.StartsWith("3\"")).ToList();
            if (text_2s.Count() == 1)
            {
                text2 = text_2s.First();
            }

            if (text1 == null)
            {
                MessageBox.Show("Text1 is NOT Unique.");
            }
            if (text2 == null)
            {
                MessageBox.Show("Text2 is NOT Unique.");
            }
            // The test runs even after a not-unique message, with null passed in; a null result
            // counts as not overlapped.
            if (TextVisual3D_JS.IsOverwrapped2DTestforTwo(MainViewPort.Viewport, txts, text1, text2).GetValueOrDefault())
            {
                MessageBox.Show("Text1 and Text2 are overwrapped.");
            }
            else
            {
                MessageBox.Show("Text1 and Text2 are NOT overwrapped.");
            }
        }
        #endregion

        #region Additional Sub Routines 211009
        /// <summary>
        /// Draws the north symbol square at the page's top-left corner. Both margins are 4% of
        /// width_pdf: at 1190.55 pt that is about 47.6 from the left and from the top. The side is
        /// 80×northMarkUpSize, so 1.5 gives 120. The image is read from the current working
        /// directory.
        /// </summary>
        public void AddNorthImage(PdfSharp.Pdf.PdfPage page, XGraphics gfx, string northDir = "-X", float northMarkUpSize = 1f, double width_pdf = 420)
        {
            // "-X" selects imgNorth.png; any other direction selects imgNorth2.png.
            string imagePath = northDir == "-X" ?
                Path.Combine(Directory.GetCurrentDirectory(), "imgNorth.png") : Path.Combine(Directory.GetCurrentDirectory(), "imgNorth2.png");

            // The exception carries the path in FileName, which the save handler shows with the
            // message.
            if (!File.Exists(imagePath)) throw new FileNotFoundException("North symbol image not found.", imagePath);

            // Normalize offsets relative to page size (420 mm width)
            float margin_ratio_x = 0.04f * (float)width_pdf;
            float margin_ratio_y = 0.04f * (float)width_pdf;

            double imageSize = 80f * northMarkUpSize;


            // Ensure we have a graphics surface
            bool disposeGfx = false;
            // When no graphics is passed, one is made from the page and disposed here; a graphics
            // passed in stays open for its owner.
            if (gfx == null)
            {
                gfx = XGraphics.FromPdfPage(page);
                disposeGfx = true;
            }
            try
            {
                // Draw using XImage
                using (XImage img = XImage.FromFile(imagePath))
                {
                    // Compute absolute coordinates
                    double cx = margin_ratio_x;
                    double cy = margin_ratio_y;
                    // Width and height are both imageSize, so a non-square picture is stretched to
                    // a square.
                    gfx.DrawImage(img, cx, cy, imageSize, imageSize);
                }
            }
            finally
            {
                if (disposeGfx) gfx.Dispose();
            }
        }
        #endregion

    }
}
