/*
 * Holds one page of an XPS document while it is built: its size, a MemoryStream of page markup,
 * and per-page sets of the fonts, images, link targets and hyperlinks it uses. Fonts, images and
 * targets come from the owning XpsDocument, so each one is shared across pages while each page
 * lists it only once. Attach moves the markup into the document's file buffer to free memory, and
 * Detach reads it back. FixContent must run while the markup is in memory; it inserts link paths
 * just before the page footer. Cleanup drops the page's references once it is no longer needed.
 */
using System.Collections.Generic;
using System.IO;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Utils;
using Path = Synetors.Documents.Reports.Graphics.Path;

namespace Synetors.Documents.Reports.XPS
{
    using Graphics = Synetors.Documents.Reports.XPS.Drawing.Graphics;

    internal class XpsPage : IXpsPage
    {
        #region Fields

        private XpsDocument                 _document;

        private float                       _width;
        private float                       _height;
        private MemoryStream                _stream;
        private Graphics                    _graphics;
        private Synetors.Documents.Reports.Graphics.Image _thumbnail;
        private Utils.HashSet<XPS.Font>     _fonts;
        private Utils.HashSet<XPS.Image>    _images;
        private Utils.HashSet<XPS.Target>   _targets;
        /// <summary>
        /// Hyperlinks in creation order; _hyperlink is the most recent one and the only one
        /// AddHyperlink tries to merge into.
        /// </summary>
        private List<Hyperlink>             _hyperlinks;
        private Hyperlink                   _hyperlink;
        /// <summary>
        /// Non-null while the markup lives in the file buffer; during that time _stream is null.
        /// </summary>
        private IMarker                     _marker;

        #endregion // Fields

        #region Constructors

        public XpsPage(XpsDocument document, float width, float height)
        {
            _document   = document;

            _width      = width;
            _height     = height;
            _stream     = new MemoryStream();
            
            _fonts      = new Utils.HashSet<Font>();
            _images     = new Utils.HashSet<Image>();
            _targets    = new Utils.HashSet<Target>();
            _hyperlinks = new List<Hyperlink>();

            _graphics   = new Graphics(this);
        }

        #endregion // Constructors

        #region IXpsPage Members

        public XpsDocument Document
        {
            get
            {
                return _document;
            }
        }

        public List<Font> Fonts
        {
            get
            {
                return _fonts.Items;
            }
        }

        public IXpsGraphics Graphics
        {
            get
            {
                return _graphics;
            }
        }

        public float Height
        {
            get
            {
                return _height;
            }
        }

        public List<Image> Images
        {
            get
            {
                return _images.Items;
            }
        }

        public MemoryStream Stream
        {
            get
            {
                return _stream;
            }
        }

        public List<Target> Targets
        {
            get
            {
                return _targets.Items;
            }
        }

        public Synetors.Documents.Reports.Graphics.Image Thumbnail
        {
            get
            {
                return _thumbnail;
            }
        }

        public float Width
        {
            get
            {
                return _width;
            }
        }

        /// <summary>
        /// Does nothing when there is no file buffer or the page is already attached. It writes the
        /// byte count before the bytes so Detach knows how much to read, and it keeps the marker
        /// returned by Close to find the block again.
        /// </summary>
        public void Attach()
        {
            if (_document.FileBuffer != null && _marker == null)
            {
                IWriter writer = _document.FileBuffer.GetWriter();
                byte[] bytes = _stream.ToArray();
                writer.WriteInt(bytes.Length);
                writer.WriteBlock(bytes);
                // Dropping the stream frees the markup from memory; Stream returns null until
                // Detach runs.
                _stream = null;

                _marker = writer.Close();
            }
        }

        public void AttachThumbnail(Synetors.Documents.Reports.Graphics.Image image)
        {
            _thumbnail = image;
        }

        public void AddHyperlink(Rectangle rectangle, Action action)
        {
            // Only the most recent hyperlink is tried, so a rectangle that would merge with an
            // earlier link, but not with the last one, gets a new entry.
            if (_hyperlink != null && _hyperlink.TryMerge(rectangle, action))
            {
                return;
            } 

            _hyperlink = new Hyperlink(rectangle, action);
            _hyperlinks.Add(_hyperlink);
        }

        /// <summary>
        /// Afterwards the page keeps only its document, size and marker, so members that use the
        /// stream, graphics or sets can no longer be called.
        /// </summary>
        public void Cleanup()
        {
            _stream     = null;
            _graphics   = null;
            _thumbnail  = null;
            _fonts      = null;
            _images     = null;
            _targets    = null;
            _hyperlinks = null;
        }

        /// <summary>
        /// Reverses Attach by reading the length prefix and then the block. The new stream is left
        /// positioned at its end, so later writes append.
        /// </summary>
        public void Detach()
        {
            if (_marker != null)
            {
                IReader reader = _marker.FileBuffer.GetReader(_marker);
                int length = reader.ReadInt();
                byte[] bytes = reader.ReadBlock(length);
                _stream = new MemoryStream();
                _stream.Write(bytes, 0, bytes.Length);

                _marker = null;
            }
        }

        public void FixContent()
        {
            // With neither targets nor links there is nothing to insert, and the stream is left
            // unchanged.
            if (_targets.Count == 0 && _hyperlinks.Count == 0)
            {
                return;
            }

            // The new markup goes to a separate stream first and is then spliced into the page
            // stream.
            MemoryStream stream = new MemoryStream();
            Writer writer = WriterFactory.CreateWriter(stream);
            writer.StartElement("A");
            writer.StartElement("B");
            foreach (XPS.Target target in _targets.Items)
            {
                // Each target becomes a 1 by 1 square at its point with a transparent stroke,
                // carrying the target's name so a Goto link can address it.
                Path path = new Path();
                path.MoveTo(target.X, target.Y);
                path.LineTo(target.X + 1f, target.Y);
                path.LineTo(target.X + 1f, target.Y + 1f);
                path.LineTo(target.X, target.Y + 1f);
                path.ClosePath();

                writer.StartElement("Path");
                writer.SetAttribute("Name",            target.ResourceName());
                writer.SetAttribute("Data",            Converter.ToString(path));
                writer.SetAttribute("Stroke",          "#00000000");
                writer.SetAttribute("StrokeThickness", "1");
                writer.EndElement();
            }
            foreach (Hyperlink hyperlink in _hyperlinks)
            {
                Path path = new Path();
                Rectangle rect = hyperlink.Rectangle;
                Action action = hyperlink.Action;
                path.MoveTo(rect.X, rect.Y);
                path.LineTo(rect.X + rect.Width, rect.Y);
                path.LineTo(rect.X + rect.Width, rect.Y + rect.Height);
                path.LineTo(rect.X, rect.Y + rect.Height);
                path.ClosePath();

                writer.StartElement("Path");
                // Goto links point into the fixed document at the target's name. Any other action
                // type is cast to URIAction, and its URI is used as is.
                if (action.Type == ActionType.Goto)
                {
                    writer.SetAttribute("FixedPage.NavigateUri", "../FixedDocument.fdoc#" + ((GotoAction)hyperlink.Action).Target.ResourceName());
                }
                else
                {
                    writer.SetAttribute("FixedPage.NavigateUri", ((URIAction)hyperlink.Action).URI);
                }
                writer.SetAttribute("Data", Converter.ToString(path));
                // The transparent fill makes the whole rectangle a link area without drawing
                // anything visible.
                writer.SetAttribute("Fill", "#00000000");
                writer.EndElement();
            }
            writer.EndElement();
            writer.EndElement();
            writer.Flush();

            // NOTE: Page footer is 26 byte
            int h = 26;
            // For a 1000-byte stream, p is 974, the first byte of the footer.
            int p = (int)_stream.Length - h;

            byte[] bytes = new byte[h];
            _stream.Position = p;
            _stream.Read(bytes, 0, h);

            _stream.Position = p;
            // The new markup overwrites the footer. Copying starts at offset 12 of the writer
            // output and stops 13 bytes before its end, and the saved footer is then written back
            // after it.
            _stream.Write(stream.ToArray(), 12, (int)stream.Length - 25);
            _stream.Write(bytes, 0, h);
        }

        public Font GetFont(Synetors.Documents.Reports.Graphics.Font font)
        {
            // The document hands back a shared XPS font; the page set records it once, so the
            // page's font list holds no duplicates.
            Font xpsFont = _document.GetFont(font);
            if (!_fonts.Contains(xpsFont))
            {
                _fonts.Add(xpsFont);
            }
            return xpsFont;
        }

        public Image GetImage(Synetors.Documents.Reports.Graphics.Image image, Color transparentColor)
        {
            // Same pattern as GetFont: a shared document image, recorded once per page.
            Image xpsImage = _document.GetImage(image, transparentColor);
            if (!_images.Contains(xpsImage))
            {
                _images.Add(xpsImage);
            }
            return xpsImage;
        }

        public Target GetTarget(float x, float y)
        {
            // The document creates or finds the target for this point; the page records it once so
            // FixContent writes one marker path per target.
            Target target = _document.GetTarget(this, x, y);
            if (!_targets.Contains(target))
            {
                _targets.Add(target);
            }
            return target;
        }

        #endregion // IXpsPage Members
    }

    internal class XpsPageCollection : List<XpsPage>
    {
        #region Constructors

        public XpsPageCollection()
        {
        }

        #endregion // Constructors
    }
}
