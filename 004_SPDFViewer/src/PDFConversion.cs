using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SPDFViewer
{
    /// <summary>
    /// These methods render through the Windows PDF service (Windows.Data.Pdf) and return WPF
    /// BitmapImage objects or System.Drawing bitmaps.
    /// </summary>
    public static class PDFConversion
    {
        #region UWP Dependent Conversion Methods

        /// <summary>
        /// Public asynchronous conversion of a PDF document to an image live feedback
        /// </summary>
        /// <param name="_imgPDF">Image Control Source Feedback</param>
        /// <param name="isViewC2ISO">IsViewC2ISO Presentation Variable</param>
        /// <param name="pdfDoc">PDF Document</param>
        public static async Task PdfToImageControl(System.Windows.Controls.Image _imgPDF, bool isViewC2ISO, Windows.Data.Pdf.PdfDocument pdfDoc)
        {
            //  Sets the output bitmap to null to alleviate memory exception.
            _imgPDF.Source = null;
            // The control has already been cleared, so a null document leaves it showing nothing.
            if (pdfDoc == null)
                return;
            // Page indexes are zero-based, so GetPage(1) is the second page. It is used only when
            // the flag is set and the document has at least two pages; otherwise the first page is
            // rendered.
            using (var page = (pdfDoc.PageCount > 1 && isViewC2ISO) ? pdfDoc.GetPage(1) : pdfDoc.GetPage(0))
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap = await PageToBitmapAsync(page);
                _imgPDF.Source = bitmap;
            }
        }

        /// <summary>
        /// Public asynchronous PDF to BitmapImage conversion method.
        /// </summary>
        public static async Task<System.Drawing.Bitmap> PdfToBitmapImage(bool isViewC2ISO, Windows.Data.Pdf.PdfDocument pdfDoc)
        {
            // A null document yields a null bitmap rather than an exception.
            if (pdfDoc == null)
                return null;
            using (var page = (pdfDoc.PageCount > 1 && isViewC2ISO) ? pdfDoc.GetPage(1) : pdfDoc.GetPage(0))
            {
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage = await PageToBitmapAsync(page);
                using (MemoryStream outStream = new MemoryStream())
                {
                    // The page is re-encoded as BMP so that System.Drawing can load it from the
                    // same memory stream.
                    System.Windows.Media.Imaging.BitmapEncoder enc = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                    enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                    enc.Save(outStream);
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                    // A System.Drawing.Bitmap built from a stream needs that stream to stay open
                    // for its lifetime. Copying it into a new Bitmap detaches the result from
                    // outStream, which is disposed when this block exits.
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }

        /// <summary>
        /// Public asynchronous conversion of a PDF document to an image live feedback
        /// </summary>
        /// <param name="_img">Image Source Feedback</param>
        /// <param name="pdfDoc">PDF Document</param>
        public static async Task PdfToImageControl2(System.Windows.Media.Imaging.BitmapImage _img, Windows.Data.Pdf.PdfDocument pdfDoc)
        {
            if (pdfDoc == null)
                return;
            using (var page = pdfDoc.GetPage(0))
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                // The page is decoded into the caller's image so the result is visible to it.
                await PageToBitmapAsync(page, _img);
            }
        }

        /// <summary>
        /// Public asynchronous conversion of a PDF document to an image live feedback
        /// </summary>
        /// <param name="imgList">Input Image list.</param>
        /// <param name="pdfDoc">Input PDF Document.</param>
        public static async Task PdfToImageList(List<System.Windows.Media.Imaging.BitmapImage> imgList, Windows.Data.Pdf.PdfDocument pdfDoc)
        {
            if (pdfDoc == null)
                return;
            // Only the first page is rendered, and one image is appended to the caller's list on
            // each call.
            using (var page = pdfDoc.GetPage(0))
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap = await PageToBitmapAsync(page);
                imgList.Add(bitmap);
            }
        }

        /// <summary>
        /// Public asynchronous page to BitmapImage rendering method.
        /// </summary>
        /// <param name="page">PDF page to render.</param>
        /// <param name="bitmapImage">Image to decode into; a new one when null.</param>
        public static async Task<System.Windows.Media.Imaging.BitmapImage> PageToBitmapAsync(Windows.Data.Pdf.PdfPage page, System.Windows.Media.Imaging.BitmapImage bitmapImage = null)
        {
            bitmapImage = bitmapImage ?? new System.Windows.Media.Imaging.BitmapImage();
            using (var stream = new Windows.Storage.Streams.InMemoryRandomAccessStream())
            {
                //  Higher Resolution output.
                var pdfPageRenderOptions = new Windows.Data.Pdf.PdfPageRenderOptions();
                // Only the width is set, so the height follows the page's aspect ratio. For
                // example, a 612 x 792 point page renders at 1920 x 2485 pixels.
                pdfPageRenderOptions.DestinationWidth = 1920;

                await page.RenderToStreamAsync(stream,pdfPageRenderOptions);

                bitmapImage.BeginInit();
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                // OnLoad is set so the whole image is decoded during EndInit, while the stream is
                // still open. Without it, decoding would be deferred and would read from the
                // stream after the using block has disposed it.
                bitmapImage.StreamSource = stream.AsStream();
                bitmapImage.EndInit();
                pdfPageRenderOptions = null;
            }
            return bitmapImage;
        }

        #endregion
    }

    /// <summary>
    /// Spire.Pdf based conversion methods.
    /// </summary>
    public static class PDFConversionSpire
    {
        /// <summary>
        /// Public asynchronous conversion of a PDF document to an image.
        /// </summary>
        /// <param name="_imgPDF">Direct Image Control Source for feedback</param>
        public static async Task PdfToImageControlSpire(System.Windows.Controls.Image _imgPDF, bool isViewC2ISO, string filePath)
        {
            // Clearing the source first releases the previous image before the new page is
            // rendered.
            _imgPDF.Source = null;
            PdfDocument pdfDoc = new PdfDocument();
            pdfDoc.LoadFromFile(filePath);
            // Renders the chosen page at 128 DPI on both axes. It uses the same page rule as the
            // Windows path: the second page only when more than one page exists and the flag is
            // set.
            using (System.Drawing.Image bmp = (pdfDoc.Pages.Count > 1) && (isViewC2ISO) ? pdfDoc.SaveAsImage(1, 128, 128) : pdfDoc.SaveAsImage(0, 128, 128))
            {
                _imgPDF.Source = ToBitmapImage((System.Drawing.Bitmap)bmp);
            }
        }

        public static async Task PdfToImageControlSpire(System.Windows.Controls.Image _imgPDF, bool isViewC2ISO, Stream stream)
        {
            _imgPDF.Source = null;
            PdfDocument pdfDoc = new PdfDocument();
            pdfDoc.LoadFromStream(stream);
            // Second page only when it exists and the flag is set; otherwise the first page.
            if ((pdfDoc.Pages.Count > 1) && (isViewC2ISO))
            {
                System.Drawing.Image bmp = pdfDoc.SaveAsImage(1, Spire.Pdf.Graphics.PdfImageType.Bitmap);
                _imgPDF.Source = ToBitmapImage((System.Drawing.Bitmap)bmp);
            }
            else
            {
                System.Drawing.Image bmp = pdfDoc.SaveAsImage(0, Spire.Pdf.Graphics.PdfImageType.Bitmap);
                _imgPDF.Source = ToBitmapImage((System.Drawing.Bitmap)bmp);
            }
        }
        /// <summary>
        /// Public asynchronous conversion of a PDF document to a bitmap.
        /// </summary>
        /// <param name="stream">PDF Document stream</param>
        public static async Task<System.Drawing.Bitmap> PdfToBitmapImage(bool isViewC2ISO, Stream stream)
        {
            PdfDocument pdfDoc = new PdfDocument();
            pdfDoc.LoadFromStream(stream);
            // The same page rule applies here. The bitmap is returned as produced by Spire, so the
            // caller owns it and is responsible for disposing it.
            if ((pdfDoc.Pages.Count > 1) && (isViewC2ISO))
            {
                System.Drawing.Image bmp = pdfDoc.SaveAsImage(1, Spire.Pdf.Graphics.PdfImageType.Bitmap);
                return (System.Drawing.Bitmap)bmp;
            }
            else
            {
                System.Drawing.Image bmp = pdfDoc.SaveAsImage(0, Spire.Pdf.Graphics.PdfImageType.Bitmap);
                return (System.Drawing.Bitmap)bmp;
            }
        }
        /// <summary>
        /// ToBitmapImage conversion.
        /// </summary>
        /// <param name="bitmap">PDF Document Bitmap object</param>
        /// <returns>A BitmapImage conversion.</returns>
        public static System.Windows.Media.Imaging.BitmapImage ToBitmapImage(this System.Drawing.Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the position at the end of the PNG data. Rewinding lets BitmapImage
                // read the image from its first byte instead of finding an empty stream.
                memory.Position = 0;

                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // Freezing makes the image read-only, so it can be handed to an Image control
                // owned by another thread. OnLoad has already copied the pixels, so disposing the
                // memory stream afterwards does not affect it.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }
        /// <summary>
        /// Source To Bitmap conversion method.
        /// </summary>
        private static System.Drawing.Bitmap SourceToBitmap(System.Windows.Media.Imaging.BitmapSource source)
        {
            System.Drawing.Bitmap bmp;
            using (MemoryStream outStream = new MemoryStream())
            {
                // PNG encoding keeps the pixel data lossless, including alpha, when moving from
                // WPF to System.Drawing.
                System.Windows.Media.Imaging.BitmapEncoder enc = new System.Windows.Media.Imaging.PngBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(source));
                enc.Save(outStream);
                bmp = new System.Drawing.Bitmap(outStream);
            }
            return bmp;
        }
    }
}
