// Stand-in for Syncfusion's PdfLoadedDocument, written for this project: hands on to PDFsharp; flattening draws an annotation's appearance into its page.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedDocument
    {
        internal readonly PdfDocument Document;
        internal readonly List<PdfAnnotation> ToFlatten = new List<PdfAnnotation>();

        public PdfLoadedDocument(string file) { Document = PdfReader.Open(file, PdfDocumentOpenMode.Modify); Pages = new PdfLoadedPageCollection(this); }

        public PdfLoadedPageCollection Pages { get; }

        public void Save(string file)
        {
            foreach (var page in ToFlatten.GroupBy(a => a.Page)) Flatten(page.Key, page.ToList());
            ToFlatten.Clear();
            Document.Save(file);
        }

        public void Close(bool completely) => Document.Close();

        private static string N(double v) => v.ToString("0.#####", CultureInfo.InvariantCulture);

        // Each annotation's normal appearance is drawn as a form in its rectangle, then the annotation is removed.
        private void Flatten(PdfPage page, List<PdfAnnotation> annots)
        {
            var annotsArray = page.Elements.GetArray("/Annots");
            var draw = new StringBuilder("Q\n");
            var res = page.Resources;
            var xobjects = res.Elements.GetDictionary("/XObject");
            if (xobjects == null) { xobjects = new PdfDictionary(Document); res.Elements["/XObject"] = xobjects; }
            int n = 0;
            foreach (var a in annots)
            {
                var ap = a.Dict.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N");
                if (ap != null && ap.Stream == null) ap = ap.Elements.GetDictionary(a.Dict.Elements.GetName("/AS"));
                bool hidden = (a.Dict.Elements.GetInteger("/F") & 2) != 0;
                if (ap?.Stream != null && !hidden)
                {
                    if (!ap.IsIndirect) Document.Internals.AddObject(ap);
                    ap.Elements.SetName("/Subtype", "/Form");
                    string name;
                    while (xobjects.Elements.ContainsKey(name = "/Flat" + n)) n++;
                    xobjects.Elements.SetReference(name, ap);
                    var r = a.Dict.Elements.GetRectangle("/Rect");
                    var bb = ap.Elements.GetRectangle("/BBox");
                    var m = ap.Elements.ContainsKey("/Matrix") ? ap.Elements.GetMatrix("/Matrix") : PdfSharp.Drawing.XMatrix.Identity;
                    var pts = new[] { new PdfSharp.Drawing.XPoint(bb.X1, bb.Y1), new PdfSharp.Drawing.XPoint(bb.X2, bb.Y1), new PdfSharp.Drawing.XPoint(bb.X1, bb.Y2), new PdfSharp.Drawing.XPoint(bb.X2, bb.Y2) }.Select(p => m.Transform(p)).ToList();
                    double x0 = pts.Min(p => p.X), y0 = pts.Min(p => p.Y), w = pts.Max(p => p.X) - x0, h = pts.Max(p => p.Y) - y0;
                    double sx = w > 0 ? r.Width / w : 1, sy = h > 0 ? r.Height / h : 1;
                    draw.Append($"q {N(sx)} 0 0 {N(sy)} {N(r.X1 - x0 * sx)} {N(r.Y1 - y0 * sy)} cm {name} Do Q\n");
                }
                if (annotsArray != null)
                    foreach (var item in annotsArray.Elements.Where(i => (i as PdfReference)?.Value == a.Dict || i == a.Dict).ToList()) annotsArray.Elements.Remove(item);
            }
            page.Contents.PrependContent().CreateStream(Encoding.ASCII.GetBytes("q\n"));
            page.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes(draw.ToString()));
        }
    }

    public class PdfLoadedPageCollection
    {
        private readonly PdfLoadedDocument doc;
        internal PdfLoadedPageCollection(PdfLoadedDocument doc) { this.doc = doc; }
        public int Count => doc.Document.PageCount;
        public void RemoveAt(int index) => doc.Document.Pages.RemoveAt(index);
        public PdfLoadedPage this[int index] => new PdfLoadedPage(doc, doc.Document.Pages[index]);
    }

    public class PdfLoadedPage
    {
        internal PdfLoadedPage(PdfLoadedDocument doc, PdfPage page)
        {
            var annots = page.Elements.GetArray("/Annots");
            Annotations = annots?.Elements.Select(i => (i as PdfReference)?.Value as PdfDictionary ?? i as PdfDictionary)
                .Where(d => d != null).Select(d => new PdfAnnotation(doc, page, d)).ToList() ?? new List<PdfAnnotation>();
        }

        public List<PdfAnnotation> Annotations { get; }
    }
}

namespace Syncfusion.Pdf.Interactive
{
    public class PdfAnnotation
    {
        private readonly Parsing.PdfLoadedDocument doc;
        internal readonly PdfPage Page;
        internal readonly PdfDictionary Dict;
        internal PdfAnnotation(Parsing.PdfLoadedDocument doc, PdfPage page, PdfDictionary dict) { this.doc = doc; Page = page; Dict = dict; }

        /// <summary>The annotation's name (/NM), or "" when it has none.</summary>
        public string Name => Dict.Elements.GetString("/NM");

        /// <summary>Set, the annotation is drawn into its page and removed on Save.</summary>
        public bool Flatten
        {
            get => doc.ToFlatten.Any(a => a.Dict == Dict);
            set { doc.ToFlatten.RemoveAll(a => a.Dict == Dict); if (value) doc.ToFlatten.Add(this); }
        }
    }
}
