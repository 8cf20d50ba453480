// Stand-in for Syncfusion's WPF PdfViewerControl, written for this project: a plain control that loads a PDF with PDFsharp and shows which page it is on.
using System.IO;
using System.Windows.Controls;
using PdfSharp.Pdf.IO;

namespace Syncfusion.Windows.PdfViewer
{
    public enum ZoomMode { None, FitPage, FitWidth }
    public enum PdfViewerCursorMode { SelectTool, HandTool }

    public class PdfViewerControl : ContentControl
    {
        private string file;
        public int PageCount { get; private set; }
        public int CurrentPage { get; private set; }
        public ZoomMode ZoomMode { get; set; }
        public PdfViewerCursorMode CursorMode { get; set; }

        public void Load(string path)
        {
            using (var doc = PdfReader.Open(path, PdfDocumentOpenMode.Import)) PageCount = doc.PageCount;
            file = path;
            GotoPage(1);
        }

        public void GotoPage(int pageNumber)
        {
            if (pageNumber < 1 || pageNumber > PageCount) return;
            CurrentPage = pageNumber;
            Content = $"{Path.GetFileName(file)}: page {CurrentPage} of {PageCount}";
        }
    }
}
