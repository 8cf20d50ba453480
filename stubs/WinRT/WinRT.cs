// Stand-in for the Windows Runtime PDF and storage API, written for this project: files and streams over System.IO, pages rendered through PDFtoImage.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    public interface IRandomAccessStream : IDisposable { }

    /// <summary>A random access stream over a .NET stream.</summary>
    public class InMemoryRandomAccessStream : IRandomAccessStream
    {
        internal readonly Stream Stream;
        public InMemoryRandomAccessStream() : this(new MemoryStream()) { }
        internal InMemoryRandomAccessStream(Stream stream) { Stream = stream; }
        public void Dispose() => Stream.Dispose();
    }
}

namespace Windows.Storage
{
    public class StorageFile
    {
        private StorageFile(string path) { Path = path; }
        public string Path { get; }

        /// <summary>Throws FileNotFoundException when there is no file at path.</summary>
        public static Task<StorageFile> GetFileFromPathAsync(string path) =>
            File.Exists(path) ? Task.FromResult(new StorageFile(path)) : throw new FileNotFoundException("File not found.", path);

        public Task<IRandomAccessStream> OpenReadAsync() => Task.FromResult<IRandomAccessStream>(new InMemoryRandomAccessStream(File.OpenRead(Path)));
    }
}

namespace System.IO
{
    /// <summary>The conversions the callers use between storage files, random access streams and .NET streams.</summary>
    public static class WinRTStreamExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this global::Windows.Storage.StorageFile file) => Task.FromResult<Stream>(File.OpenRead(file.Path));
        public static Stream AsStreamForRead(this IRandomAccessStream stream) => ((InMemoryRandomAccessStream)stream).Stream;
        public static Stream AsStream(this IRandomAccessStream stream) => ((InMemoryRandomAccessStream)stream).Stream;
    }
}

namespace Windows.Data.Pdf
{
    public class PdfPageRenderOptions
    {
        /// <summary>Width in pixels; 0 keeps the page's width at 96 DPI. Height follows the page's aspect ratio.</summary>
        public uint DestinationWidth { get; set; }
    }

    /// <summary>A PDF held as bytes in memory.</summary>
    public class PdfDocument
    {
        private readonly byte[] bytes;
        private PdfDocument(byte[] bytes) { this.bytes = bytes; PageCount = (uint)PDFtoImage.Conversion.GetPageCount(bytes); }

        public uint PageCount { get; }

        public static async Task<PdfDocument> LoadFromStreamAsync(IRandomAccessStream inputStream)
        {
            var s = inputStream.AsStreamForRead();
            s.Position = 0;
            var ms = new MemoryStream();
            await s.CopyToAsync(ms);
            return new PdfDocument(ms.ToArray());
        }

        public PdfPage GetPage(uint pageIndex) => pageIndex < PageCount ? new PdfPage(bytes, (int)pageIndex) : throw new ArgumentOutOfRangeException(nameof(pageIndex));
    }

    public class PdfPage : IDisposable
    {
        private readonly byte[] bytes;
        private readonly int index;
        internal PdfPage(byte[] bytes, int index) { this.bytes = bytes; this.index = index; }

        /// <summary>Writes the page as PNG into outputStream and rewinds it.</summary>
        public async Task RenderToStreamAsync(IRandomAccessStream outputStream, PdfPageRenderOptions options)
        {
            var png = await Task.Run(() =>
            {
                var size = PDFtoImage.Conversion.GetPageSize(bytes, index);
                double w = options.DestinationWidth > 0 ? options.DestinationWidth : size.Width * 96 / 72;
                double h = w * size.Height / size.Width;
                using (var bmp = PDFtoImage.Conversion.ToImage(bytes, index, options: new PDFtoImage.RenderOptions(Width: (int)Math.Round(w), Height: (int)Math.Round(h))))
                using (var data = bmp.Encode(SKEncodedImageFormat.Png, 100))
                    return data.ToArray();
            });
            var s = outputStream.AsStream();
            s.SetLength(0);
            s.Write(png, 0, png.Length);
            s.Position = 0;
        }

        public void Dispose() { }
    }
}
