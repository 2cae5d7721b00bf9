/*
 * Lays out a report's sections as pages and draws them with PDFsharp, one XGraphics per page that
 * the drawing members share. Control runs from Write through DrawSection and DrawPlaced to Draw.
 * Draw recurses into sites, groups and grid cells, and Measure settles each element's size from
 * the room its container leaves. Fonts and images are converted once and cached per writer. Every
 * stroke, fill, clip, text measurement and image goes through a virtual member, so a subclass can
 * reuse the whole layout on another surface.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Report.Grid;
using Font = Synetors.Documents.Reports.Graphics.Font;
using FontStyle = Synetors.Documents.Reports.Graphics.FontStyle;
using Image = Synetors.Documents.Reports.Graphics.Image;
using Pen = Synetors.Documents.Reports.Graphics.Pen;

namespace Synetors.Documents.Reports.Report.IO.Pdf
{
    /// <summary>
    /// Draws a <see cref="Report"/> with PDFsharp, a page per section. Every element is drawn in a box
    /// its container gives it: a site's elements at their own x and y from the inside of the site's
    /// box (the box less half of each border's width, the half that lies inside), a group's and a
    /// cell's one under another. An automatic size takes the room the container leaves, an image's
    /// its own size. The drawing itself goes through the virtual members that the XPS writer
    /// (<see cref="Xps.Writer"/>) gives its own; only their geometry types are PDFsharp's.
    /// </summary>
    internal class Writer
    {
        private readonly Report _report;
        /// <summary>
        /// Caches keyed by the report's Image and Font objects, so each one is converted to
        /// PDFsharp only once per writer.
        /// </summary>
        private readonly Dictionary<Image, XImage> _images = new Dictionary<Image, XImage>();
        private readonly Dictionary<Font, XFont> _fonts = new Dictionary<Font, XFont>();
        /// <summary>
        /// Graphics states saved by PushClip; each PopClip restores the latest, so pushes and pops
        /// must pair.
        /// </summary>
        private readonly Stack<XGraphicsState> _clips = new Stack<XGraphicsState>();
        /// <summary>
        /// The current page's graphics, replaced for each section and disposed when that page is
        /// done.
        /// </summary>
        private XGraphics _gfx;

        internal Writer(Report report)
        {
            this._report = report;
        }

        protected Report Report
        {
            get { return this._report; }
        }

        internal void Write(Stream stream)
        {
            // The resolver has to be in place before ToXFont creates the first XFont, or the
            // report's own font data could not be found.
            FontResolver.Install();
            using (PdfDocument document = new PdfDocument())
            {
                foreach (Section.Section section in this._report.Sections)
                {
                    PdfPage page = document.AddPage();
                    page.Width = XUnit.FromPoint(section.PageSize.Width);
                    page.Height = XUnit.FromPoint(section.PageSize.Height);
                    // Everything drawing through _gfx has to happen inside this block, because the
                    // graphics object is disposed once the page's section is drawn.
                    using (this._gfx = XGraphics.FromPdfPage(page))
                    {
                        this.DrawSection(section);
                    }
                }
                // The second argument leaves the caller's stream open after saving.
                document.Save(stream, false);
            }
        }

        // The section's sites within its margins.
        protected void DrawSection(Section.Section section)
        {
            PageMargins margins = section.PageMargins;
            // Room inside the margins: an A4 width of 595 with margins of 50 and 50 gives 495. Too
            // large margins give a negative room, which is clamped only for the clip.
            double width = section.PageSize.Width - margins.Left - margins.Right;
            double height = section.PageSize.Height - margins.Top - margins.Bottom;
            this.PushClip(new XRect(margins.Left, margins.Top, Math.Max(0, width), Math.Max(0, height)));
            foreach (Site site in section.Sites)
            {
                this.DrawPlaced(site, margins.Left, margins.Top, width, height);
            }
            this.PopClip();
        }

        protected virtual void PushClip(XRect box)
        {
            // Saving the state before intersecting is what lets PopClip undo the clip, since
            // intersecting alone can only shrink it.
            this._clips.Push(this._gfx.Save());
            this._gfx.IntersectClip(box);
        }

        protected virtual void PopClip()
        {
            this._gfx.Restore(this._clips.Pop());
        }

        // An element of a site, at its own x and y from the site's inside; a site's paddings lie
        // around its box.
        private void DrawPlaced(Element element, double x, double y, double roomWidth, double roomHeight)
        {
            // The room shrinks by the offset, so an automatic size reaches exactly to the
            // container's right and bottom edges.
            x += element.X;
            y += element.Y;
            roomWidth -= element.X;
            roomHeight -= element.Y;
            Site site = element as Site;
            if (site != null)
            {
                // Paddings push a site's box in from both sides: at inside (50, 50) with room 495
                // by 742, X 10, Y 20 and paddings of 5 give a box at (65, 75) with room 475 by
                // 712.
                x += site.Paddings.Left;
                y += site.Paddings.Top;
                roomWidth -= site.Paddings.Left + site.Paddings.Right;
                roomHeight -= site.Paddings.Top + site.Paddings.Bottom;
            }
            XSize size = this.Measure(element, roomWidth, roomHeight);
            // A picture's own size can exceed its room, so it is cut at the edge of the room
            // rather than at its own box.
            if (element is Picture) this.PushClip(new XRect(x, y, Math.Max(0, roomWidth), Math.Max(0, roomHeight)));
            this.Draw(element, new XRect(x, y, Math.Max(0, size.Width), Math.Max(0, size.Height)));
            if (element is Picture) this.PopClip();
        }

        // Elements one under another inside a box, the block placed by the alignment.
        private void DrawStacked(List<Element> elements, ContentAlignment alignment, XRect inside)
        {
            // Each element is measured against the whole inside, so an element of automatic height
            // takes all of it and pushes the ones after it below the box.
            XSize[] sizes = elements.Select(e => this.Measure(e, inside.Width, inside.Height)).ToArray();
            double total = sizes.Sum(s => s.Height);
            // The block is placed as a whole: Middle in a height of 100 with heights 30 and 20
            // starts 25 down, and each element then follows right under the previous one.
            double y = inside.Y + Offset(alignment.Vertical, inside.Height - total);
            for (int i = 0; i < elements.Count; i++)
            {
                // Each element is aligned across on its own: Center with width 40 in 100 starts 30
                // in.
                double x = inside.X + Offset(alignment.Horizontal, inside.Width - sizes[i].Width);
                this.Draw(elements[i], new XRect(x, y, Math.Max(0, sizes[i].Width), Math.Max(0, sizes[i].Height)));
                y += sizes[i].Height;
            }
        }

        /// <summary>
        /// Shared by both axes: Center and Middle take half the free space, Right and Bottom all of
        /// it, anything else none. Negative free space gives a negative offset, so overflowing
        /// content runs out above or to the left.
        /// </summary>
        protected static double Offset(Alignment alignment, double free)
        {
            switch (alignment)
            {
                case Alignment.Center:
                case Alignment.Middle:
                    return free / 2;
                case Alignment.Right:
                case Alignment.Bottom:
                    return free;
                default:
                    return 0;
            }
        }

        private XSize Measure(Element element, double roomWidth, double roomHeight)
        {
            double width = roomWidth, height = roomHeight;
            Picture picture = element as Picture;
            Rule rule = element as Rule;
            if (picture != null)
            {
                // Pixels at 96 per inch.
                width = picture.Image.Width * 72.0 / 96.0;
                height = picture.Image.Height * 72.0 / 96.0;
            }
            else if (rule != null)
            {
                // A rule is as tall as its pen, and 0 without a pen.
                height = rule.Pen != null ? rule.Pen.Width : 0;
            }
            FixedWidth fixedWidth = element.Width as FixedWidth;
            FixedHeight fixedHeight = element.Height as FixedHeight;
            // A fixed size overrides the measured one on each axis separately. Values are not
            // clamped here, so callers clamp them.
            return new XSize(fixedWidth != null ? fixedWidth.Value : width, fixedHeight != null ? fixedHeight.Value : height);
        }

        private void Draw(Element element, XRect box)
        {
            // The order is background, then content, then borders, so borders lie over what the
            // element contains.
            this.Fill(element.Background, box);
            XRect inside = Inside(element.Borders, box);
            // Only sites and groups lay out children in the box less the borders' inner halves.
            // Text, grids and pictures get the whole box and apply their own insets.
            if (element is Site)
            {
                foreach (Element child in ((Site)element).Elements)
                {
                    this.DrawPlaced(child, inside.X, inside.Y, inside.Width, inside.Height);
                }
            }
            else if (element is Group)
            {
                this.DrawStacked(((Group)element).Elements, ((Group)element).Alignment, inside);
            }
            else if (element is Text.Text)
            {
                this.DrawText((Text.Text)element, box);
            }
            else if (element is Grid.Grid)
            {
                this.DrawGrid((Grid.Grid)element, box);
            }
            else if (element is Picture)
            {
                this.DrawPicture((Picture)element, box);
            }
            else if (element is Rule)
            {
                Pen pen = ((Rule)element).Pen;
                // The line runs through the box's vertical middle, which for a rule of automatic
                // width spans all the room it was given.
                this.Line(pen, box.Left, box.Top + box.Height / 2, box.Right, box.Top + box.Height / 2);
            }
            this.DrawBorders(element.Borders, box);
        }

        private static XRect Inside(Borders borders, XRect box)
        {
            // With pens of 2 on the left and 4 on the right, a box at x 0 and 100 wide gives an
            // inside at x 1 that is 97 wide.
            double left = Half(borders.Left), top = Half(borders.Top);
            return new XRect(box.X + left, box.Y + top,
                Math.Max(0, box.Width - left - Half(borders.Right)), Math.Max(0, box.Height - top - Half(borders.Bottom)));
        }

        private static double Half(Border border)
        {
            return border != null && border.Pen != null ? border.Pen.Width / 2 : 0;
        }

        private void DrawBorders(Borders borders, XRect box)
        {
            // Each side is stroked along the box's edge itself, so half of its width falls outside
            // and the corner strokes overlap.
            if (borders.Left != null) this.Line(borders.Left.Pen, box.Left, box.Top, box.Left, box.Bottom);
            if (borders.Top != null) this.Line(borders.Top.Pen, box.Left, box.Top, box.Right, box.Top);
            if (borders.Right != null) this.Line(borders.Right.Pen, box.Right, box.Top, box.Right, box.Bottom);
            if (borders.Bottom != null) this.Line(borders.Bottom.Pen, box.Left, box.Bottom, box.Right, box.Bottom);
        }

        private void Line(Pen pen, double x1, double y1, double x2, double y2)
        {
            // Nothing visible would be drawn in these cases, and the check also means overrides of
            // DrawLine always get a pen with a colour.
            if (pen == null || pen.Width <= 0 || pen.Color == null || pen.Color.A == 0)
            {
                return;
            }
            this.DrawLine(pen, x1, y1, x2, y2);
        }

        protected virtual void DrawLine(Pen pen, double x1, double y1, double x2, double y2)
        {
            XPen xpen = new XPen(ToXColor(pen.Color), pen.Width);
            switch (pen.DashStyle)
            {
                case DashStyle.Dash: xpen.DashStyle = XDashStyle.Dash; break;
                case DashStyle.Dot: xpen.DashStyle = XDashStyle.Dot; break;
                case DashStyle.DashDot: xpen.DashStyle = XDashStyle.DashDot; break;
                case DashStyle.DashDotDot: xpen.DashStyle = XDashStyle.DashDotDot; break;
                // Any dash style not listed is drawn solid.
                default: xpen.DashStyle = XDashStyle.Solid; break;
            }
            this._gfx.DrawLine(xpen, x1, y1, x2, y2);
        }

        private void Fill(Background background, XRect box)
        {
            // Transparent or empty fills are skipped, so FillRectangle only sees a colour and a
            // box with area.
            if (background != null && background.Color != null && background.Color.A != 0 && box.Width > 0 && box.Height > 0)
            {
                this.FillRectangle(background.Color, box);
            }
        }

        protected virtual void FillRectangle(Color color, XRect box)
        {
            this._gfx.DrawRectangle(new XSolidBrush(ToXColor(color)), box.X, box.Y, box.Width, box.Height);
        }

        private static XColor ToXColor(Color color)
        {
            // Alpha is carried over, so translucent report colours stay translucent.
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        private void DrawText(Text.Text text, XRect box)
        {
            string content = text.Content;
            // A text's paddings lie inside its box, unlike a site's, which lie around it.
            XRect inside = new XRect(box.X + text.Paddings.Left, box.Y + text.Paddings.Top,
                Math.Max(0, box.Width - text.Paddings.Left - text.Paddings.Right), Math.Max(0, box.Height - text.Paddings.Top - text.Paddings.Bottom));
            if (content.Length == 0 || inside.Width <= 0 || inside.Height <= 0)
            {
                return;
            }
            // Without a font or a solid brush, the text falls back to a default font and a fixed
            // colour instead of failing.
            Font font = text.Style.Font ?? new Font("DejaVu Sans", 10);
            SolidColorBrush solid = text.Style.Brush as SolidColorBrush;
            Color color = solid != null && solid.Color != null ? solid.Color : new Color(255, 0, 0, 0);

            List<string> lines = this.Wrap(content, font, inside.Width);
            double lineHeight = this.LineHeight(font);
            // The lines are placed as one block: three lines of 12 in a height of 100 with Middle
            // start 32 down.
            double y = inside.Y + Offset(text.Alignment.Vertical, inside.Height - lines.Count * lineHeight);

            // The clip is the whole box, not the inside, so text may run into the paddings but
            // never past the border box.
            this.PushClip(box);
            foreach (string line in lines)
            {
                // Each line gets a box one line high; DrawString only aligns it across.
                this.DrawString(line, font, color, new XRect(inside.X, y, inside.Width, lineHeight), text.Alignment.Horizontal);
                y += lineHeight;
            }
            this.PopClip();
        }

        protected virtual double LineHeight(Font font)
        {
            return this.ToXFont(font).GetHeight();
        }

        protected virtual double MeasureWidth(string text, Font font)
        {
            // Uses the current page's graphics, so text can only be measured while a page is open.
            return this._gfx.MeasureString(text, this.ToXFont(font)).Width;
        }

        // A line of text at the top of its box, placed across it by the alignment.
        protected virtual void DrawString(string line, Font font, Color color, XRect box, Alignment horizontal)
        {
            // Vertical placement is already done by the caller, so only the top formats are used.
            // Any value other than Center or Right aligns to the left.
            XStringFormat format = horizontal == Alignment.Center ? XStringFormats.TopCenter
                : horizontal == Alignment.Right ? XStringFormats.TopRight : XStringFormats.TopLeft;
            this._gfx.DrawString(line, this.ToXFont(font), new XSolidBrush(ToXColor(color)), box, format);
        }

        // Lines of words that fit the width; a word wider than the width is broken between letters.
        private List<string> Wrap(string content, Font font, double width)
        {
            List<string> lines = new List<string>();
            // A CRLF break counts once, and every paragraph gives at least one line, an empty one
            // for an empty paragraph.
            foreach (string paragraph in content.Replace("\r\n", "\n").Split('\n'))
            {
                StringBuilder line = new StringBuilder();
                // Splitting on single spaces keeps doubled spaces as empty words, so they survive
                // in the output.
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    // The first word of a line is always taken, even if too wide; the loop below
                    // then breaks it.
                    if (line.Length == 0 || this.MeasureWidth(candidate, font) <= width)
                    {
                        line.Clear().Append(candidate);
                    }
                    else
                    {
                        lines.Add(line.ToString());
                        line.Clear().Append(word);
                    }
                    // Only a line holding a single overlong word can be too wide here. It is cut
                    // at the longest prefix that fits, and the rest stays as the current line. At
                    // four letters to the width, "abcdefghij" gives "abcd" and "efgh" and keeps
                    // "ij".
                    while (line.Length > 1 && this.MeasureWidth(line.ToString(), font) > width)
                    {
                        int fit = line.Length - 1;
                        // The search stops at one letter, so at least one letter goes on each line
                        // even when none fits. A one-letter line that is too wide is left as it
                        // is.
                        while (fit > 1 && this.MeasureWidth(line.ToString(0, fit), font) > width)
                        {
                            fit--;
                        }
                        lines.Add(line.ToString(0, fit));
                        line.Remove(0, fit);
                    }
                }
                lines.Add(line.ToString());
            }
            return lines;
        }

        private XFont ToXFont(Font font)
        {
            XFont result;
            if (!this._fonts.TryGetValue(font, out result))
            {
                XFontStyleEx style = XFontStyleEx.Regular;
                if ((font.Style & FontStyle.Bold) != 0) style |= XFontStyleEx.Bold;
                if ((font.Style & FontStyle.Italic) != 0) style |= XFontStyleEx.Italic;
                // PDFsharp has only single lines, so double underline and double strikeout are
                // drawn single.
                if ((font.Style & (FontStyle.Underline | FontStyle.DoubleUnderline)) != 0) style |= XFontStyleEx.Underline;
                if ((font.Style & (FontStyle.Strikeout | FontStyle.DoubleStrikeout)) != 0) style |= XFontStyleEx.Strikeout;
                // A font with its own data is found under its registered name; any other font goes
                // by its name to an installed file.
                string family = font.Data != null ? FontResolver.Register(font) : font.Name;
                result = new XFont(family, font.Size, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
                this._fonts.Add(font, result);
            }
            return result;
        }

        private void DrawPicture(Picture picture, XRect box)
        {
            if (picture.Image == null || picture.Image.Width == 0 || picture.Image.Height == 0 || box.Width <= 0 || box.Height <= 0)
            {
                return;
            }
            XRect target = box;
            if (picture.KeepRatio)
            {
                // The smaller scale fits both sides: a box of 200 by 100 and an image of 400 by
                // 100 pixels give 0.5, so 200 by 50, centred 25 down. Without KeepRatio, the image
                // is stretched to the box.
                double scale = Math.Min(box.Width / picture.Image.Width, box.Height / picture.Image.Height);
                double width = picture.Image.Width * scale, height = picture.Image.Height * scale;
                target = new XRect(box.X + (box.Width - width) / 2, box.Y + (box.Height - height) / 2, width, height);
            }
            this.DrawImage(picture.Image, target);
        }

        protected virtual void DrawImage(Image image, XRect box)
        {
            this._gfx.DrawImage(this.ToXImage(image), box.X, box.Y, box.Width, box.Height);
        }

        // The image as its preferences store it: JPEG as the JPEG compressor writes it, else (and
        // with an alpha plane) lossless PNG.
        private XImage ToXImage(Image image)
        {
            XImage result;
            if (!this._images.TryGetValue(image, out result))
            {
                MemoryStream data;
                // JPEG is used only without an alpha plane, because the PNG path is the one that
                // keeps transparency.
                if (image.AlphaChannel == null && image.Preferences.Compressor.Type == CompressorType.JPEG)
                {
                    data = image.Preferences.Compressor.Compress(image, image.Preferences.Converter);
                }
                else
                {
                    // With an alpha plane, the ARGB converter is used so that the bitmap, and the
                    // PNG saved from it, carry the transparency.
                    ImageConverter converter = image.AlphaChannel != null ? new ArgbImageConverter() : image.Preferences.Converter;
                    data = new MemoryStream();
                    using (System.Drawing.Bitmap bitmap = converter.ToNative(image))
                    {
                        bitmap.Save(data, ImageFormat.Png);
                    }
                }
                // Saving leaves the position at the end, so it is reset so that reading starts at
                // the beginning.
                data.Position = 0;
                result = XImage.FromStream(data);
                this._images.Add(image, result);
            }
            return result;
        }

        private void DrawGrid(Grid.Grid grid, XRect box)
        {
            // Each row's cells take the next columns that no cell of a row above still spans.
            int columnCount = grid.Columns.Count;
            List<int[]> places = new List<int[]>();
            // Column index to the last row index that a cell placed so far covers in it.
            Dictionary<int, int> spannedUntil = new Dictionary<int, int>();
            for (int r = 0; r < grid.Rows.Count; r++)
            {
                int c = 0;
                int[] rowPlaces = new int[grid.Rows[r].Cells.Count];
                for (int i = 0; i < rowPlaces.Length; i++)
                {
                    GridCell cell = grid.Rows[r].Cells[i];
                    // Skips to the first run of ColSpan columns that is free at this row. With A
                    // (RowSpan 2) and B in row 0, row 1's first cell finds column 0 still held and
                    // goes to column 1.
                    while (Enumerable.Range(c, cell.ColSpan).Any(k => spannedUntil.ContainsKey(k) && spannedUntil[k] >= r))
                    {
                        c++;
                    }
                    rowPlaces[i] = c;
                    for (int k = c; k < c + cell.ColSpan; k++)
                    {
                        spannedUntil[k] = r + cell.RowSpan - 1;
                    }
                    c += cell.ColSpan;
                }
                places.Add(rowPlaces);
                // Cells may reach past the declared columns, which then get columns of automatic
                // width.
                columnCount = Math.Max(columnCount, c);
            }

            double[] widths = new double[columnCount];
            double fixedTotal = 0;
            int autoCount = 0;
            for (int c = 0; c < columnCount; c++)
            {
                FixedWidth width = c < grid.Columns.Count ? grid.Columns[c].Width as FixedWidth : null;
                if (width != null)
                {
                    widths[c] = width.Value;
                    fixedTotal += width.Value;
                }
                else
                {
                    widths[c] = -1;
                    autoCount++;
                }
            }
            for (int c = 0; c < columnCount; c++)
            {
                if (widths[c] < 0)
                {
                    // Automatic columns share what the fixed ones leave, equally: 500 wide with
                    // one fixed 100 and two automatic gives 200 each, and 0 if the fixed ones
                    // exceed the box.
                    widths[c] = Math.Max(0, box.Width - fixedTotal) / autoCount;
                }
            }

            double[] heights = new double[grid.Rows.Count];
            for (int r = 0; r < grid.Rows.Count; r++)
            {
                FixedHeight height = grid.Rows[r].Height as FixedHeight;
                // A row without a fixed height takes the tallest fixed height among its single-row
                // cells, and 0 if there is none. Cells that span rows never set a row's height.
                heights[r] = height != null ? height.Value
                    : grid.Rows[r].Cells.Where(cell => cell.RowSpan == 1).Select(cell => cell.Height as FixedHeight)
                        .Where(h => h != null).Select(h => (double)h.Value).DefaultIfEmpty(0).Max();
            }

            for (int r = 0; r < grid.Rows.Count; r++)
            {
                for (int i = 0; i < grid.Rows[r].Cells.Count; i++)
                {
                    GridCell cell = grid.Rows[r].Cells[i];
                    int c = places[r][i];
                    double x = box.X + widths.Take(c).Sum();
                    double y = box.Y + heights.Take(r).Sum();
                    double width = widths.Skip(c).Take(cell.ColSpan).Sum();
                    // Spans past the last row or column take only the ones that exist. The rows'
                    // heights do not depend on the grid's own box height.
                    double height = heights.Skip(r).Take(cell.RowSpan).Sum();
                    XRect cellBox = new XRect(x, y, width, height);
                    this.Fill(cell.Background, cellBox);
                    // The cell's content is stacked inside the inner halves of its borders, while
                    // background and borders use the full cell box, the same order as Draw uses.
                    this.DrawStacked(cell.Elements, cell.Alignment, Inside(cell.Borders, cellBox));
                    this.DrawBorders(cell.Borders, cellBox);
                }
            }
        }
    }
}
