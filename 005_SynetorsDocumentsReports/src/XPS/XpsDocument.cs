using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Synetors.Documents.Reports.Utils;

namespace Synetors.Documents.Reports.XPS
{
    /// <summary>
    /// The kind of a hyperlink's action.
    /// </summary>
    internal enum ActionType
    {
        Goto,
        URI
    }

    /// <summary>
    /// An outline entry pointing at a place of a page, with entries under it.
    /// </summary>
    internal interface IBookmark
    {
        BookmarkCollection Content { get; }

        Target Target { get; }

        string Title { get; }

        IBookmark AddBookmark(int pageIndex, float x, float y, string title);
    }

    /// <summary>
    /// A fixed page: its size in points, the markup its graphics write to its stream, and the fonts,
    /// images and link targets it refers to.
    /// </summary>
    internal interface IXpsPage
    {
        XpsDocument Document { get; }

        List<Font> Fonts { get; }

        IXpsGraphics Graphics { get; }

        float Height { get; }

        List<Image> Images { get; }

        MemoryStream Stream { get; }

        List<Target> Targets { get; }

        Synetors.Documents.Reports.Graphics.Image Thumbnail { get; }

        float Width { get; }

        void Attach();

        void AttachThumbnail(Synetors.Documents.Reports.Graphics.Image image);

        void AddHyperlink(Synetors.Documents.Reports.Graphics.Rectangle rectangle, Action action);

        void Cleanup();

        void Detach();

        void FixContent();

        Font GetFont(Synetors.Documents.Reports.Graphics.Font font);

        Image GetImage(Synetors.Documents.Reports.Graphics.Image image, Synetors.Documents.Reports.Graphics.Color transparentColor);

        Target GetTarget(float x, float y);
    }

    /// <summary>
    /// Draws on a fixed page in points, from its top left corner.
    /// </summary>
    internal interface IXpsGraphics
    {
        void FillRectangle(Synetors.Documents.Reports.Graphics.Color color, float x, float y, float width, float height);

        void DrawLine(Synetors.Documents.Reports.Graphics.Pen pen, float x1, float y1, float x2, float y2);

        /// <summary>
        /// A line of text whose baseline starts at x, y.
        /// </summary>
        void DrawString(string text, Synetors.Documents.Reports.Graphics.Font font, Synetors.Documents.Reports.Graphics.Color color, float x, float y);

        /// <summary>
        /// Width of a line of text in points.
        /// </summary>
        float MeasureString(string text, Synetors.Documents.Reports.Graphics.Font font);

        /// <summary>
        /// Ascent and line height of the font in points.
        /// </summary>
        float GetAscent(Synetors.Documents.Reports.Graphics.Font font);

        float GetHeight(Synetors.Documents.Reports.Graphics.Font font);

        void DrawImage(Synetors.Documents.Reports.Graphics.Image image, float x, float y, float width, float height);

        /// <summary>
        /// Everything drawn until the matching <see cref="PopClip"/> is cut to the rectangle.
        /// </summary>
        void PushClip(float x, float y, float width, float height);

        void PopClip();

        /// <summary>
        /// Closes the page's markup (a second call does nothing); nothing can be drawn afterwards.
        /// </summary>
        void EndPage();
    }

    /// <summary>
    /// An XPS document: fixed pages and the fonts and images they share, saved as an Open Packaging
    /// zip (XPS 1.0: a fixed document sequence of one fixed document, its pages and resources).
    /// </summary>
    internal class XpsDocument
    {
        private const string Namespace = "http://schemas.microsoft.com/xps/2005/06";
        private const string RelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";

        private readonly FileBuffer _fileBuffer;
        private readonly XpsPageCollection _pages = new XpsPageCollection();
        private readonly Dictionary<Graphics.ShortFontHashKey, Font> _fonts = new Dictionary<Graphics.ShortFontHashKey, Font>();
        private readonly Dictionary<Image.HashKey, Image> _images = new Dictionary<Image.HashKey, Image>();
        private readonly Dictionary<Target.HashKey, Target> _targets = new Dictionary<Target.HashKey, Target>();
        private int _relationId;

        public XpsDocument()
        {
        }

        /// <summary>
        /// Each page is finished and its markup moved into the buffer (<see cref="XpsPage.Attach"/>)
        /// when the next one is added, and read back when the document is saved.
        /// </summary>
        public XpsDocument(FileBuffer fileBuffer)
        {
            this._fileBuffer = fileBuffer;
        }

        public FileBuffer FileBuffer
        {
            get { return this._fileBuffer; }
        }

        public XpsPageCollection Pages
        {
            get { return this._pages; }
        }

        public IXpsPage AddPage(float width, float height)
        {
            if (this._fileBuffer != null && this._pages.Count > 0)
            {
                XpsPage last = this._pages[this._pages.Count - 1];
                last.Graphics.EndPage();
                last.Attach();
            }
            XpsPage page = new XpsPage(this, width, height);
            this._pages.Add(page);
            return page;
        }

        /// <summary>
        /// One font file for each name and bold/italic style; the XPS font keeps the style asked
        /// for, so that the file's missing bold or italic is simulated.
        /// </summary>
        public Font GetFont(Graphics.Font font)
        {
            Graphics.FontStyle style = font.Style & (Graphics.FontStyle.Bold | Graphics.FontStyle.Italic);
            Graphics.ShortFontHashKey key = new Graphics.ShortFontHashKey(font.Name, style);
            Font xpsFont;
            if (!this._fonts.TryGetValue(key, out xpsFont))
            {
                xpsFont = FontFactory.CreateFont(this._fonts.Count, ++this._relationId, font);
                xpsFont.Name = font.Name;
                xpsFont.Style = style;
                this._fonts.Add(key, xpsFont);
            }
            return xpsFont;
        }

        public Image GetImage(Graphics.Image image, Graphics.Color transparentColor)
        {
            Image.HashKey key = new Image.HashKey(image, transparentColor);
            Image xpsImage;
            if (!this._images.TryGetValue(key, out xpsImage))
            {
                xpsImage = ImageFactory.Create(this._images.Count, ++this._relationId, image, transparentColor);
                this._images.Add(key, xpsImage);
            }
            return xpsImage;
        }

        public Target GetTarget(XpsPage page, float x, float y)
        {
            Target.HashKey key = new Target.HashKey(page, x, y);
            Target target;
            if (!this._targets.TryGetValue(key, out target))
            {
                target = new Target(this._targets.Count, x, y);
                this._targets.Add(key, target);
            }
            return target;
        }

        /// <summary>
        /// Ends every page and writes the package to the stream, which is left open.
        /// </summary>
        public void Save(Stream stream)
        {
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                this.Part(zip, "[Content_Types].xml", w =>
                {
                    w.StartElementWithNamespace("Types", "http://schemas.openxmlformats.org/package/2006/content-types");
                    Default(w, "rels", "application/vnd.openxmlformats-package.relationships+xml");
                    Default(w, "fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml");
                    Default(w, "fdoc", "application/vnd.ms-package.xps-fixeddocument+xml");
                    Default(w, "fpage", "application/vnd.ms-package.xps-fixedpage+xml");
                    Default(w, "odttf", "application/vnd.ms-package.obfuscated-opentype");
                    Default(w, "png", "image/png");
                    Default(w, "jpg", "image/jpeg");
                    w.EndElement();
                });
                this.Part(zip, "_rels/.rels", w =>
                {
                    w.StartElementWithNamespace("Relationships", RelationshipsNamespace);
                    Relationship(w, "rId0", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation", "/FixedDocumentSequence.fdseq");
                    w.EndElement();
                });
                this.Part(zip, "FixedDocumentSequence.fdseq", w =>
                {
                    w.StartElementWithNamespace("FixedDocumentSequence", Namespace);
                    w.StartElement("DocumentReference");
                    w.SetAttribute("Source", "Documents/1/FixedDocument.fdoc");
                    w.EndElement();
                    w.EndElement();
                });
                this.Part(zip, "Documents/1/FixedDocument.fdoc", w =>
                {
                    w.StartElementWithNamespace("FixedDocument", Namespace);
                    for (int i = 0; i < this._pages.Count; i++)
                    {
                        w.StartElement("PageContent");
                        w.SetAttribute("Source", "Pages/" + (i + 1) + ".fpage");
                        w.SetAttribute("Width", ToXps(this._pages[i].Width));
                        w.SetAttribute("Height", ToXps(this._pages[i].Height));
                        w.EndElement();
                    }
                    w.EndElement();
                });

                List<Font> fonts = new List<Font>();
                List<Image> images = new List<Image>();
                for (int i = 0; i < this._pages.Count; i++)
                {
                    XpsPage page = this._pages[i];
                    page.Graphics.EndPage();
                    page.Detach();
                    page.FixContent();
                    using (Stream entry = zip.CreateEntry("Documents/1/Pages/" + (i + 1) + ".fpage").Open())
                    {
                        page.Stream.WriteTo(entry);
                    }
                    this.Part(zip, "Documents/1/Pages/_rels/" + (i + 1) + ".fpage.rels", w =>
                    {
                        w.StartElementWithNamespace("Relationships", RelationshipsNamespace);
                        foreach (Font font in page.Fonts)
                        {
                            Relationship(w, font.RelationId(), "http://schemas.microsoft.com/xps/2005/06/required-resource", font.ResourceName(true));
                        }
                        foreach (Image image in page.Images)
                        {
                            Relationship(w, image.RelationId(), "http://schemas.microsoft.com/xps/2005/06/required-resource", image.ResourceName(true));
                        }
                        w.EndElement();
                    });
                    fonts.AddRange(page.Fonts.Except(fonts));
                    images.AddRange(page.Images.Except(images));
                    page.Cleanup();
                }

                // Fonts last: each is cut down to the glyphs that all pages measured.
                foreach (Image image in images)
                {
                    using (Stream entry = zip.CreateEntry(image.ResourceName(false)).Open())
                    {
                        image.GetData().WriteTo(entry);
                    }
                }
                foreach (Font font in fonts)
                {
                    using (Stream entry = zip.CreateEntry(font.ResourceName(false)).Open())
                    {
                        Stream data = font.GetData();
                        data.Position = 0;
                        data.CopyTo(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Points as XPS units, 96 to the inch.
        /// </summary>
        internal static float ToXps(float points)
        {
            return points * 96f / 72f;
        }

        private void Part(ZipArchive zip, string name, System.Action<Writer> write)
        {
            MemoryStream stream = new MemoryStream();
            Writer writer = WriterFactory.CreateWriter(stream);
            writer.StartDocument();
            write(writer);
            writer.EndDocument();
            writer.Flush();
            using (Stream entry = zip.CreateEntry(name).Open())
            {
                stream.WriteTo(entry);
            }
        }

        private static void Default(Writer writer, string extension, string contentType)
        {
            writer.StartElement("Default");
            writer.SetAttribute("Extension", extension);
            writer.SetAttribute("ContentType", contentType);
            writer.EndElement();
        }

        private static void Relationship(Writer writer, string id, string type, string target)
        {
            writer.StartElement("Relationship");
            writer.SetAttribute("Id", id);
            writer.SetAttribute("Type", type);
            writer.SetAttribute("Target", target);
            writer.EndElement();
        }
    }
}
