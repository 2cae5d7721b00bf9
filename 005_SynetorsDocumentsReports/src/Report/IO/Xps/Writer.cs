/*
 * Reuses the PDF writer's layout for XPS. It replaces every base member that draws or measures
 * through PDFsharp's page graphics with calls to the current page's IXpsGraphics, so the base's
 * _gfx is never used. Write sets that surface for each section before DrawSection and saves the
 * document once at the end. It does not install the font resolver, because fonts, colours, pens
 * and images are passed to the XPS surface unconverted.
 */
using System.IO;
using PdfSharp.Drawing;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.XPS;
using Font = Synetors.Documents.Reports.Graphics.Font;
using Image = Synetors.Documents.Reports.Graphics.Image;
using Pen = Synetors.Documents.Reports.Graphics.Pen;

namespace Synetors.Documents.Reports.Report.IO.Xps
{
    /// <summary>
    /// Writes a <see cref="Report"/> as an XPS document, a fixed page per section, laid out as the
    /// PDF writer lays it out and drawn with the XPS classes: text in the fonts' own files, measured
    /// by their glyph widths.
    /// </summary>
    internal class Writer : Pdf.Writer
    {
        /// <summary>
        /// The current page's surface, replaced for each section.
        /// </summary>
        private IXpsGraphics _graphics;

        internal Writer(Report report)
            : base(report)
        {
        }

        /// <summary>
        /// This hides the base Write rather than overriding it, so it runs only when called through
        /// this type.
        /// </summary>
        internal new void Write(Stream stream)
        {
            XpsDocument document = new XpsDocument();
            foreach (Section.Section section in this.Report.Sections)
            {
                this._graphics = document.AddPage(section.PageSize.Width, section.PageSize.Height).Graphics;
                this.DrawSection(section);
            }
            document.Save(stream);
        }

        protected override void PushClip(XRect box)
        {
            // The XPS surface keeps its own clip stack, so the base's stack of saved states stays
            // empty.
            this._graphics.PushClip((float)box.X, (float)box.Y, (float)box.Width, (float)box.Height);
        }

        protected override void PopClip()
        {
            this._graphics.PopClip();
        }

        protected override void DrawLine(Pen pen, double x1, double y1, double x2, double y2)
        {
            this._graphics.DrawLine(pen, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        protected override void FillRectangle(Color color, XRect box)
        {
            this._graphics.FillRectangle(color, (float)box.X, (float)box.Y, (float)box.Width, (float)box.Height);
        }

        protected override double LineHeight(Font font)
        {
            return this._graphics.GetHeight(font);
        }

        protected override double MeasureWidth(string text, Font font)
        {
            return this._graphics.MeasureString(text, font);
        }

        protected override void DrawString(string line, Font font, Color color, XRect box, Alignment horizontal)
        {
            double x = box.X + Offset(horizontal, box.Width - this._graphics.MeasureString(line, font));
            // The base gives the top of the line, and the ascent moves the point down to the
            // baseline, where XPS text is drawn.
            this._graphics.DrawString(line, font, color, (float)x, (float)box.Y + this._graphics.GetAscent(font));
        }

        protected override void DrawImage(Image image, XRect box)
        {
            this._graphics.DrawImage(image, (float)box.X, (float)box.Y, (float)box.Width, (float)box.Height);
        }
    }
}
