/*
 * Turns drawing calls into FixedPage markup on the page's stream. The constructor opens FixedPage
 * and an outer Canvas that scales points to XPS units, each drawing call appends a Path, Glyphs or
 * Canvas element, and EndPage closes whatever is open. Fonts and images come from the page, and
 * the markup names them by resource name. Clip canvases stay open until PopClip or EndPage, and
 * _clips counts them; _drawn and _ended decide how EndPage closes the page.
 */
using System.Collections.Generic;
using System.Text;
using Synetors.Documents.Reports.Utils;
using Color = Synetors.Documents.Reports.Graphics.Color;
using DashStyle = Synetors.Documents.Reports.Graphics.DashStyle;
using FontStyle = Synetors.Documents.Reports.Graphics.FontStyle;
using Path = Synetors.Documents.Reports.Graphics.Path;
using Pen = Synetors.Documents.Reports.Graphics.Pen;

// In its own namespace: a type named Graphics in XPS would hide the Graphics namespace from the
// XPS files that name its types (Graphics.Image, Graphics.Color); XpsPage names it by an alias.
namespace Synetors.Documents.Reports.XPS.Drawing
{
    /// <summary>
    /// Writes a page's drawing as FixedPage markup (XPS 1.0): paths for fills, lines and images,
    /// Glyphs for text, canvases for clips. Coordinates are in points; the page's canvas scales them
    /// to XPS units.
    /// </summary>
    internal class Graphics : IXpsGraphics
    {
        private readonly XpsPage _page;
        private readonly Writer _writer;
        /// <summary>
        /// This counts the clip canvases opened by PushClip and not yet closed, so PopClip never
        /// closes the outer canvas.
        /// </summary>
        private int _clips;
        /// <summary>
        /// It is set by each call that writes an element; if it is still false at EndPage, an empty
        /// inner canvas is written.
        /// </summary>
        private bool _drawn;
        private bool _ended;

        public Graphics(XpsPage page)
        {
            this._page = page;
            this._writer = WriterFactory.CreateWriter(page.Stream);
            this._writer.StartDocument();
            this._writer.StartElementWithNamespace("FixedPage", "http://schemas.microsoft.com/xps/2005/06");
            // The page size is given in XPS units, while the drawing inside stays in points under
            // the canvas transform below.
            this._writer.SetAttribute("Width", XpsDocument.ToXps(page.Width));
            this._writer.SetAttribute("Height", XpsDocument.ToXps(page.Height));
            this._writer.SetAttribute("xml:lang", "und");
            this._writer.StartElement("Canvas");
            // This scales by 96/72, so a point at 72, 36 lands at 96, 48 XPS units.
            this._writer.SetAttribute("RenderTransform", new Synetors.Documents.Reports.Graphics.Matrix(96f / 72f, 0, 0, 96f / 72f, 0, 0));
        }

        public void FillRectangle(Color color, float x, float y, float width, float height)
        {
            this._drawn = true;
            this._writer.StartElement("Path");
            // A rectangle at 10, 20 sized 30 by 5 becomes "M 10,20 L 40,20 L 40,25 L 10,25 Z"
            // after the fill rule.
            this._writer.SetAttribute("Data", Converter.ToString(Rectangle(x, y, width, height)));
            this._writer.SetAttribute("Fill", ToXps(color));
            this._writer.EndElement();
        }

        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            // A line is a two-point open path that is stroked and not filled.
            Path path = new Path();
            path.MoveTo(x1, y1);
            path.LineTo(x2, y2);
            this._drawn = true;
            this._writer.StartElement("Path");
            this._writer.SetAttribute("Data", Converter.ToString(path));
            this._writer.SetAttribute("Stroke", ToXps(pen.Color));
            // The width is in points and is scaled by the canvas like the coordinates.
            this._writer.SetAttribute("StrokeThickness", pen.Width);
            // Dash and gap lengths in widths of the pen, as GDI+ draws them.
            switch (pen.DashStyle)
            {
                case DashStyle.Dash: this._writer.SetAttribute("StrokeDashArray", "3 1"); break;
                case DashStyle.Dot: this._writer.SetAttribute("StrokeDashArray", "1 1"); break;
                case DashStyle.DashDot: this._writer.SetAttribute("StrokeDashArray", "3 1 1 1"); break;
                case DashStyle.DashDotDot: this._writer.SetAttribute("StrokeDashArray", "3 1 1 1 1 1"); break;
            }
            // Styles not listed above leave StrokeDashArray unset, which strokes a solid line.
            this._writer.EndElement();
        }

        /// <summary>
        /// Glyph advances come from the page's font file, so that the text takes the
        /// width <see cref="MeasureString"/> gives; bold or italic that the file lacks is simulated,
        /// and underline and strikeout are drawn as lines.
        /// </summary>
        public void DrawString(string text, Synetors.Documents.Reports.Graphics.Font font, Color color, float x, float y)
        {
            // Empty or null text writes nothing, not even an underline, and leaves _drawn
            // unchanged.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // The page's XPS font supplies the widths used here, in MeasureString and in the
            // ascent and height methods.
            Font xpsFont = this._page.GetFont(font);
            StringBuilder indices = new StringBuilder();
            foreach (char ch in text)
            {
                // No glyph index: the consumer takes it from the font's cmap; advances in hundredths of the em.
                if (indices.Length > 0)
                {
                    indices.Append(';');
                }
                // For "ab" with widths 556 and 500, this gives ",55.6;,50", one entry per char.
                indices.Append(',').Append(Converter.ToString(xpsFont.GlyphWidth(ch) / 10f, 2));
            }
            // These are the styles asked for but absent from the font file: Bold and Italic asked
            // for, on a file whose InternalStyle is Bold, leaves Italic, which writes
            // ItalicSimulation.
            FontStyle simulated = xpsFont.Style & ~xpsFont.InternalStyle;
            this._drawn = true;
            this._writer.StartElement("Glyphs");
            this._writer.SetAttribute("Fill", ToXps(color));
            this._writer.SetAttribute("FontUri", xpsFont.ResourceName(true));
            this._writer.SetAttribute("FontRenderingEmSize", font.Size);
            this._writer.SetAttribute("OriginX", x);
            this._writer.SetAttribute("OriginY", y);
            // Braces open markup extensions: a leading one is escaped with "{}".
            this._writer.SetAttribute("UnicodeString", (text[0] == '{' ? "{}" : string.Empty) + text);
            this._writer.SetAttribute("Indices", indices.ToString());
            // Null is passed when neither bold nor italic needs simulating.
            this._writer.SetAttribute("StyleSimulations",
                (simulated & FontStyle.BoldItalic) == FontStyle.BoldItalic ? "BoldItalicSimulation"
                : (simulated & FontStyle.Bold) != 0 ? "BoldSimulation"
                : (simulated & FontStyle.Italic) != 0 ? "ItalicSimulation" : null);
            this._writer.EndElement();

            // The lines span the measured width and are a fourteenth of the size thick, so 14 pt
            // text gets a 1 pt line.
            float width = this.MeasureString(text, font), thickness = font.Size / 14f;
            if ((font.Style & (FontStyle.Underline | FontStyle.DoubleUnderline)) != 0)
            {
                // The underline's top sits an eighth of the size below the baseline, 1.75 pt at 14
                // pt.
                this.FillRectangle(color, x, y + font.Size / 8f, width, thickness);
            }
            if ((font.Style & (FontStyle.Strikeout | FontStyle.DoubleStrikeout)) != 0)
            {
                // The strikeout sits 0.3 of the size above the baseline, 4.2 pt at 14 pt.
                this.FillRectangle(color, x, y - font.Size * 0.3f, width, thickness);
            }
        }

        public float MeasureString(string text, Synetors.Documents.Reports.Graphics.Font font)
        {
            Font xpsFont = this._page.GetFont(font);
            float width = 0;
            foreach (char ch in text)
            {
                width += xpsFont.GlyphWidth(ch);
            }
            // Glyph widths are per 1000 units of the em: 556 + 500 at 10 pt gives 10.56 points.
            return width * font.Size / 1000f;
        }

        public float GetAscent(Synetors.Documents.Reports.Graphics.Font font)
        {
            // Ascent is scaled the same way: 900 at 10 pt gives 9 points.
            return this._page.GetFont(font).Ascent * font.Size / 1000f;
        }

        public float GetHeight(Synetors.Documents.Reports.Graphics.Font font)
        {
            return this._page.GetFont(font).Height * font.Size / 1000f;
        }

        public void DrawImage(Synetors.Documents.Reports.Graphics.Image image, float x, float y, float width, float height)
        {
            Image xpsImage = this._page.GetImage(image, null);
            this._drawn = true;
            this._writer.StartElement("Path");
            this._writer.SetAttribute("Data", Converter.ToString(Rectangle(x, y, width, height)));
            this._writer.StartElement("Path.Fill");
            this._writer.StartElement("ImageBrush");
            this._writer.SetAttribute("ImageSource", xpsImage.ResourceName(true));
            // The whole picture in its own pixel units is mapped onto the Viewport, which
            // stretches it to the target rectangle; TileMode None draws it once.
            this._writer.SetAttribute("Viewbox", "0,0," + image.Width + "," + image.Height);
            this._writer.SetAttribute("ViewboxUnits", "Absolute");
            this._writer.SetAttribute("Viewport", Converter.ToString(x, 3) + "," + Converter.ToString(y, 3) + ","
                + Converter.ToString(width, 3) + "," + Converter.ToString(height, 3));
            this._writer.SetAttribute("ViewportUnits", "Absolute");
            this._writer.SetAttribute("TileMode", "None");
            // The elements close innermost first: ImageBrush, then Path.Fill, then Path.
            this._writer.EndElement();
            this._writer.EndElement();
            this._writer.EndElement();
        }

        public void PushClip(float x, float y, float width, float height)
        {
            this._drawn = true;
            this._writer.StartElement("Canvas");
            // The clip is in points like the rest of the drawing inside the scaled canvas.
            this._writer.SetAttribute("Clip", Converter.ToString(Rectangle(x, y, width, height)));
            this._clips++;
        }

        public void PopClip()
        {
            // Extra pops are ignored, so the outer Canvas and FixedPage are left for EndPage.
            if (this._clips > 0)
            {
                this._writer.EndElement();
                this._clips--;
            }
        }

        public void EndPage()
        {
            if (this._ended)
            {
                return;
            }
            this._ended = true;
            // Open clips are closed before the outer elements so that the markup stays nested.
            while (this._clips > 0)
            {
                this.PopClip();
            }
            if (!this._drawn)
            {
                // An empty canvas would close as "<Canvas ... />"; XpsPage.FixContent counts on the
                // page ending in "</Canvas>" and "</FixedPage>".
                this._writer.StartElement("Canvas");
                this._writer.EndElement();
            }
            // This closes the outer scaled Canvas, then FixedPage.
            this._writer.EndElement();
            this._writer.EndElement();
            this._writer.EndDocument();
            // Flushing puts all the markup into the page's stream before the page reads it back.
            this._writer.Flush();
        }

        /// <summary>
        /// The path runs clockwise from the top-left corner and closes back to the start.
        /// </summary>
        private static Path Rectangle(float x, float y, float width, float height)
        {
            Path path = new Path();
            path.MoveTo(x, y);
            path.LineTo(x + width, y);
            path.LineTo(x + width, y + height);
            path.LineTo(x, y + height);
            path.ClosePath();
            return path;
        }

        private static string ToXps(Color color)
        {
            // The color is written as #AARRGGBB with alpha first, so opaque red is #FFFF0000.
            return "#" + Converter.ToHex(color.A) + Converter.ToHex(color.R) + Converter.ToHex(color.G) + Converter.ToHex(color.B);
        }
    }
}
