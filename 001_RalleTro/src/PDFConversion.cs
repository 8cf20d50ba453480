using System;
using Windows.Data.Pdf;
using Windows.Storage.Streams;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Drawing;


namespace RalleTro
{
	public static class PDFConversion
	{
		
		public static	async Task PdfToImageControl(System.Windows.Controls.Image _imgPDF, bool isViewC2ISO, PdfDocument pdfDoc)
		{

			_imgPDF.Source = null;
			if (pdfDoc == null) return;
			// With more than one page and the ISO view requested, the second page (index 1) is
			// shown; a single-page document always shows page 0.
			int pageNr = pdfDoc.PageCount > 1 && isViewC2ISO ? 1 : 0;
			using (PdfPage page = pdfDoc.GetPage((uint)pageNr))
			{

				BitmapImage bitmap = new BitmapImage();
				bitmap = await PageToBitmapAsync(page);
				_imgPDF.Source = bitmap;
			
			
			}

		}
		public static async Task<System.Drawing.Bitmap> PdfToBitmapImage(bool isViewC2ISO, PdfDocument pdfDoc)
		{
			if (pdfDoc == null) return null;
			int pageNr = pdfDoc.PageCount > 1 && isViewC2ISO ? 1 : 0;
			using (PdfPage page = pdfDoc.GetPage((uint)pageNr))
			{

				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage = await PageToBitmapAsync(page);
				using (MemoryStream outStream = new MemoryStream())
				{
					// Use BitmapEncoder to save bitmap into outStream
					BitmapEncoder enc = new BmpBitmapEncoder();
					enc.Frames.Add(BitmapFrame.Create(bitmapImage));
					// Encoding to BMP lets System.Drawing read the WPF image, since the two bitmap
					// types share no direct conversion.
					enc.Save(outStream);

					// Create a Bitmap from the MemoryStream that contains the image
					System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);
					// A Bitmap built from a stream needs that stream kept open, so a copy is
					// returned that stays valid after the MemoryStream is disposed.
					return new System.Drawing.Bitmap(bitmap);
				}
		 
			}

		}
		public static async Task PdfToImageControl2(BitmapImage _img, PdfDocument pdfDoc)
		{
			if (pdfDoc == null) return;
			using (PdfPage page = pdfDoc.GetPage(0))
			{

				BitmapImage bitmap = new BitmapImage();
				// The page is decoded into the caller's image so the result is visible to it.
				await PageToBitmapAsync(page, _img);
				
				
			}

		}

		public static async Task PdfToImageList(List<BitmapImage> imgList, PdfDocument pdfDoc)
		{
			if (pdfDoc == null) return;
			using (PdfPage page = pdfDoc.GetPage(0))
			{

				BitmapImage bitmap = new BitmapImage();
				bitmap = await PageToBitmapAsync(page);
				imgList.Add(bitmap);


			}

		}

		// Decodes into bitmapImage when one is given, otherwise into a new image.
		public static async Task<BitmapImage> PageToBitmapAsync(PdfPage page, BitmapImage bitmapImage = null)
		{
			bitmapImage = bitmapImage ?? new BitmapImage();
			using (var stream = new InMemoryRandomAccessStream())
			{
				PdfPageRenderOptions options = new PdfPageRenderOptions();
				// Only the width is set, so the renderer scales the height to keep the page's
				// aspect ratio.
				options.DestinationWidth = 3840;  // set a fixed width, then the height will be calculated automatically
				await page.RenderToStreamAsync(stream, options);
				bitmapImage.BeginInit();
				// OnLoad decodes the pixels during EndInit, so the image stays usable after the
				// render stream is disposed.
				bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
				bitmapImage.StreamSource = stream.AsStream();
				bitmapImage.EndInit();
				options = null;
			}
			return bitmapImage;
		}

	}


}
