/*
 * Publishes report trees to PDF and reads them back with PdfPig to check what reaches the page:
 * page sizes, word positions, fonts, colours, dash patterns and image bounds. Each layout test
 * builds sections, sites, groups, texts, grids or images, publishes into a MemoryStream, then
 * inspects the parsed pages. PDF coordinates grow upward from the bottom edge, so expected
 * vertical positions are the page height minus offsets measured from the top. The last test reads
 * TrueType style bits straight from font bytes and round-trips stored font metrics through the
 * binary serializer. Several tests read the DejaVu fonts from the system path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Report;
using Synetors.Documents.Reports.Report.Grid;
using Synetors.Documents.Reports.Report.Section;
using Synetors.Documents.Reports.Report.Text;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Graphics.Operations.General;
using Xunit;
using Image = Synetors.Documents.Reports.Graphics.Image;
using PdfDocument = UglyToad.PdfPig.PdfDocument;
using PageSize = Synetors.Documents.Reports.Report.PageSize;

namespace Synetors.Tests.Documents
{
    public class PdfPublishTests
    {
        /// <summary>
        /// Directory the tests read the DejaVu TrueType files from. The embedded-font and style
        /// tests need these files installed there.
        /// </summary>
        private const string DejaVu = "/usr/share/fonts/truetype/dejavu/";

        /// <summary>
        /// Publishes the whole report as PDF into memory and parses the resulting bytes. The
        /// CanWrite check asserts that Publish leaves the caller's stream open.
        /// </summary>
        private static PdfDocument Publish(Report report)
        {
            MemoryStream stream = new MemoryStream();
            report.Publish(stream, FileFormat.PDF);
            Assert.True(stream.CanWrite, "the stream is left open");
            return PdfDocument.Open(stream.ToArray());
        }

        /// <summary>
        /// Gives the border a pen twice the requested width, so Doubled(1, …) draws a 2 pt line.
        /// </summary>
        private static Border Doubled(float width, Color color)
        {
            return new Border(new Pen(color, width * 2));
        }

        // A label as 010's label renderer builds it: a group with borders and alignment, a text
        // inside the borders with paddings, font, brush and alignment.
        private static IText Label(IGroup group, string content, float width, float height, Font font, Alignment horizontal, Alignment vertical)
        {
            Color black = new Color(255, 0, 0, 0);
            group.Background = new Background(new Color(255, 240, 240, 240));
            group.Borders.Left = group.Borders.Top = group.Borders.Right = group.Borders.Bottom = Doubled(1, black);
            group.Alignment.Vertical = vertical;
            group.Width = new FixedWidth(width);
            group.Height = new FixedHeight(height);
            IText text = group.AddText();
            // The text is 2 pt narrower and shorter than its group. With 2 pt paddings on every
            // side, a 200 × 30 label leaves 194 × 24 pt for the glyphs.
            text.Width = new FixedWidth(width - 2);
            text.Height = new FixedHeight(height - 2);
            text.Paddings.Left = text.Paddings.Right = text.Paddings.Top = text.Paddings.Bottom = 2;
            text.Style.Font = font;
            text.Style.Brush = new SolidColorBrush(new Color(255, 200, 0, 0));
            text.Alignment.Horizontal = horizontal;
            text.Alignment.Vertical = vertical;
            text.AddContent(content);
            return text;
        }

        /// <summary>
        /// A bitmap filled with a single colour, so only its pixel size matters to the layout.
        /// </summary>
        private static System.Drawing.Bitmap Picture(int width, int height)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            {
                g.Clear(System.Drawing.Color.SteelBlue);
            }
            return bitmap;
        }

        private static Word Word(Page page, string text)
        {
            // Single fails the test if the word is missing from the page or appears on it more
            // than once.
            return page.GetWords().Single(w => w.Text == text);
        }

        [Fact]
        public void TreeBuiltAsTheExporterBuildsItPublishesPagesSizesTextsAndImage()
        {
            Report report = new Report();
            Font bold = new Font("DejaVu Sans", 12);
            bold.Style |= FontStyle.Bold;
            Font plain = new Font("Verdana", 9);
            Color grid = new Color(255, 128, 128, 128);

            // Page 1: portrait letter, a section with a title label, a table and a picture.
            ISection page = report.AddSection();
            // 612 × 792 pt is US Letter portrait; the second section swaps the two values for
            // landscape.
            page.PageSize = new PageSize(612, 792);
            page.PageMargins.Right = 36;
            // The nested site sits 36 pt from the top-left corner, so every expected x position
            // below adds 36.
            ISite section = page.AddSite().AddSite(36, 36);
            section.Height = new FixedHeight(400);
            section.Background = new Background(new Color(255, 255, 255, 255));
            Label(section.AddGroup(0, 0), "Quarterly sales", 200, 30, bold, Alignment.Center, Alignment.Middle);

            ISite tableSite = section.AddSite(0, 50);
            IGrid table = tableSite.AddGrid(0, 0);
            // The fixed columns add up to 80 + 80 + 60 = 220 pt, the grid's width. The site around
            // the grid is 2 pt wider and taller, and the word checks allow 1 pt of that on the
            // left.
            foreach (float width in new[] { 80f, 80f, 60f })
            {
                table.AddColumn().Width = new FixedWidth(width);
            }
            tableSite.Width = new FixedWidth(222);
            tableSite.Height = new FixedHeight(42);
            table.Width = new FixedWidth(220);
            table.Height = new FixedHeight(40);
            tableSite.Borders.Left = tableSite.Borders.Top = tableSite.Borders.Right = tableSite.Borders.Bottom = Doubled(1, grid);
            table.Borders.All = new Border(new Pen(grid, 0.5f));
            string[][] rows = { new[] { "Region", "Total" }, new[] { "North", "East", "42" } };
            foreach (string[] row in rows)
            {
                IGridRow gridRow = table.AddRow();
                gridRow.Height = new FixedHeight(20);
                foreach (string field in row)
                {
                    IGridCell cell = gridRow.AddCell();
                    // In the first row "Region" spans two columns, so "Total" lands in the third.
                    // The second row has one cell per column.
                    cell.ColSpan = row.Length == 2 && field == "Region" ? 2 : 1;
                    cell.Borders.All = new Border(new Pen(grid, 0.5f));
                    cell.Height = new FixedHeight(20.5f);
                    IGroup group = cell.AddGroup();
                    cell.Alignment.Vertical = Alignment.Middle;
                    // Each cell holds a 60 × 18 pt label, narrower than every column.
                    Label(group, field, 60, 18, plain, Alignment.Left, Alignment.Middle);
                }
            }

            // The picture as the image renderer places it: FitProportional 200 x 100 px in 100 x 100.
            ISite imageSite = section.AddSite(300, 50);
            ISite contentSite = imageSite.AddSite(0, 0);
            contentSite.Width = new FixedWidth(100);
            contentSite.Height = new FixedHeight(100);
            imageSite.Width = new FixedWidth(100);
            imageSite.Height = new FixedHeight(100);
            Image image = new Image(Picture(200, 100), true);
            // A 200 × 100 px picture fitted proportionally into 100 × 100 becomes 100 × 50. It is
            // placed 25 pt down so that it is centred vertically.
            IImage placed = contentSite.AddImage(image, 0, 25);
            placed.Width = new FixedWidth(100);
            placed.Height = new FixedHeight(50);
            placed.KeepRatio = true;

            IGroup line = section.AddGroup(0, 200);
            line.Alignment.Vertical = Alignment.Middle;
            line.Width = new FixedWidth(400);
            line.Height = new FixedHeight(10);
            // The dash-dot pen makes this rule the only dashed stroke on page one. The assertion
            // below finds it by its four-element dash array.
            line.AddRule().Pen = new Pen(grid, 1, DashStyle.DashDot);

            // Page 2: landscape.
            ISection second = report.AddSection();
            second.PageSize = new PageSize(792, 612);
            Label(second.AddSite().AddSite(36, 36).AddGroup(0, 0), "Summary", 200, 30, plain, Alignment.Left, Alignment.Top);

            using (PdfDocument pdf = Publish(report))
            {
                Assert.Equal(2, pdf.NumberOfPages);
                Page first = pdf.GetPage(1);
                // Sizes are compared to one decimal place.
                Assert.Equal(612, first.Width, 1);
                Assert.Equal(792, first.Height, 1);
                Assert.Equal(792, pdf.GetPage(2).Width, 1);
                Assert.Equal(612, pdf.GetPage(2).Height, 1);
                Assert.Contains("Summary", pdf.GetPage(2).Text);

                foreach (string text in new[] { "Quarterly", "sales", "Region", "Total", "North", "East", "42" })
                {
                    Assert.Contains(text, first.GetWords().Select(w => w.Text));
                }

                // The title is centred in its 200 pt label at 36 pt from the page's left edge.
                Word quarterly = Word(first, "Quarterly"), sales = Word(first, "sales");
                // The middle of the span from "Quarterly" to "sales" must be at 36 + 200 / 2 = 136
                // pt.
                Assert.Equal(36 + 100, (quarterly.BoundingBox.Left + sales.BoundingBox.Right) / 2, 0);
                Assert.Contains("Bold", quarterly.Letters[0].FontName);
                // The brush colour is built as Color(255, 200, 0, 0): full alpha, then red 200. So
                // red reads 200/255 ≈ 0.78, and green plus blue reads 0.
                var (red, green, blue) = quarterly.Letters[0].Color.ToRGBValues();
                Assert.Equal(200 / 255.0, red, 2);
                Assert.Equal(0, green + blue, 2);

                // The rule's dash-dot pen; the borders are solid.
                Assert.Single(first.Operations.OfType<SetLineDashPattern>(), o => o.Pattern.Array.Count == 4);

                // "Total" follows the two columns "Region" spans; "42" is in the third column.
                Assert.InRange(Word(first, "Total").BoundingBox.Left, 36 + 1 + 160, 36 + 1 + 170);
                // "East" opens the second column at 36 + 1 + 80 pt. The 10 pt range leaves room
                // for the label's border and padding.
                Assert.InRange(Word(first, "East").BoundingBox.Left, 36 + 1 + 80, 36 + 1 + 90);
                Assert.InRange(Word(first, "42").BoundingBox.Left, 36 + 1 + 160, 36 + 1 + 170);

                // Page one holds exactly one image, the fitted picture.
                IPdfImage picture = Assert.Single(first.GetImages());
                Assert.Equal(100, picture.Bounds.Width, 0);
                Assert.Equal(50, picture.Bounds.Height, 0);
                // The image's bottom edge is 792 − 36 (nested site) − 50 (image site) − 25
                // (centring) − 50 (height) = 631 pt.
                Assert.Equal(792 - 36 - 50 - 25 - 50, picture.Bounds.Bottom, 0);
            }
        }

        [Fact]
        public void EmbeddedFontDataIsTheFontInThePdfAndAFamilyWithoutItFallsBackToDejaVuSans()
        {
            byte[] serif = File.ReadAllBytes(DejaVu + "DejaVuSerif.ttf");
            Report report = new Report();
            ISite site = report.AddSection().AddSite();
            IText embedded = site.AddGroup(0, 0).AddText();
            // A made-up family name carries the DejaVu Serif bytes. The PDF must use the font from
            // those bytes, not a font looked up by name.
            embedded.Style.Font = new Font("Report Face", 12, FontStyle.Normal, serif);
            embedded.AddContent("Embedded");
            IText named = site.AddGroup(0, 40).AddText();
            // The same family name with no data must fall back to DejaVu Sans.
            named.Style.Font = new Font("Report Face", 12);
            named.AddContent("Named");

            using (PdfDocument pdf = Publish(report))
            {
                Page page = pdf.GetPage(1);
                Assert.Contains("DejaVu Serif", Word(page, "Embedded").Letters[0].FontName);
                Assert.Contains("DejaVu Sans", Word(page, "Named").Letters[0].FontName);
            }
        }

        [Fact]
        public void TextWrapsAtWordsBreaksLongWordsAndIsPlacedByItsAlignment()
        {
            Report report = new Report();
            ISite site = report.AddSection().AddSite();
            // 120 pt wide, 100 high, 4 pt paddings; right and bottom aligned.
            IText text = site.AddGroup(0, 0).AddText();
            // With 4 pt paddings the glyphs must stay between 4 and 116 pt across, and at least 4
            // pt above the bottom of the 100 pt box.
            text.Width = new FixedWidth(120);
            text.Height = new FixedHeight(100);
            text.Paddings.Left = text.Paddings.Right = text.Paddings.Top = text.Paddings.Bottom = 4;
            text.Style.Font = new Font("DejaVu Sans", 10);
            text.Alignment.Horizontal = Alignment.Right;
            text.Alignment.Vertical = Alignment.Bottom;
            // The last word is wider than the 112 pt line at 10 pt, so it has to be split across
            // lines instead of overflowing.
            text.AddContent("alpha beta gamma delta epsilon Supercalifragilisticexpialidocious");

            using (PdfDocument pdf = Publish(report))
            {
                Page page = pdf.GetPage(1);
                // Spaces are dropped so that only visible glyphs are measured.
                List<Letter> letters = page.Letters.Where(l => !string.IsNullOrWhiteSpace(l.Value)).ToList();
                // Baselines are rounded to 0.1 pt and sorted ascending. The first entry is
                // therefore the lowest line, which is the last line of text.
                List<double> baselines = letters.Select(l => Math.Round(l.StartBaseLine.Y, 1)).Distinct().OrderBy(y => y).ToList();
                Assert.True(baselines.Count >= 3, "the text wraps into several lines");
                // A half-point tolerance is allowed on each side of the 4–116 pt content area.
                Assert.All(letters, l => Assert.InRange(l.GlyphRectangle.Left, 3.5, 116.5));
                Assert.All(letters, l => Assert.InRange(l.GlyphRectangle.Right, 3.5, 116.5));

                // Every line ends at the right padding; the last line sits at the bottom padding.
                foreach (double baseline in baselines)
                {
                    double right = letters.Where(l => Math.Round(l.StartBaseLine.Y, 1) == baseline).Max(l => l.GlyphRectangle.Right);
                    // Because of the right alignment, each line's last glyph must end between 110
                    // pt and the right padding plus tolerance.
                    Assert.InRange(right, 110, 116.5);
                }
                // The box spans from page.Height − 100 up to the top of the page. The last
                // baseline must sit 4 to 10 pt above the box's bottom: the padding plus room for
                // descenders.
                Assert.InRange(baselines[0], page.Height - 100 + 4, page.Height - 100 + 10);
            }
        }

        [Fact]
        public void GridCellsSkipTheColumnsThatRowSpansAboveStillTake()
        {
            Report report = new Report();
            IGrid grid = report.AddSection().AddSite().AddGrid(0, 0);
            grid.Width = new FixedWidth(300);
            // No columns: three share the width, 100 pt each.
            IGridRow first = grid.AddRow(), second = grid.AddRow();
            first.Height = second.Height = new FixedHeight(20);
            string[][] rows = { new[] { "A", "B", "C" }, new[] { "D", "E" } };
            foreach (string name in rows[0])
            {
                IGridCell cell = first.AddCell();
                // "A" spans both rows, so it also occupies the first column of the second row.
                cell.RowSpan = name == "A" ? 2 : 1;
                cell.AddGroup().AddText().AddContent(name);
            }
            foreach (string name in rows[1])
            {
                // "D" and "E" must flow into the second and third columns, past the column "A"
                // still takes.
                second.AddCell().AddGroup().AddText().AddContent(name);
            }

            using (PdfDocument pdf = Publish(report))
            {
                Page page = pdf.GetPage(1);
                Func<string, Letter> letter = name => page.Letters.Single(l => l.Value == name);
                // The columns start at 100 and 200 pt; each check allows 10 pt of slack for cell
                // padding.
                Assert.InRange(letter("D").GlyphRectangle.Left, 100, 110);
                Assert.InRange(letter("E").GlyphRectangle.Left, 200, 210);
                // "D" must sit at least 15 pt below "B", that is, in the next 20 pt row.
                Assert.True(letter("D").StartBaseLine.Y < letter("B").StartBaseLine.Y - 15);
            }
        }

        [Fact]
        public void PicturesKeepTheirRatioCentredOrStretchToTheirBox()
        {
            Report report = new Report();
            ISite site = report.AddSection().AddSite();
            Image wide = new Image(Picture(200, 100), false);
            foreach (bool keepRatio in new[] { true, false })
            {
                // The ratio-keeping copy is placed at x = 0 and the stretched copy at x = 200, so
                // the two can be told apart by their position.
                IImage image = site.AddImage(wide, keepRatio ? 0 : 200, 0);
                image.Width = new FixedWidth(100);
                image.Height = new FixedHeight(100);
                image.KeepRatio = keepRatio;
            }

            using (PdfDocument pdf = Publish(report))
            {
                Page page = pdf.GetPage(1);
                // Sorting by left edge puts the ratio-keeping image first.
                List<IPdfImage> images = page.GetImages().OrderBy(i => i.Bounds.Left).ToList();
                Assert.Equal(2, images.Count);
                Assert.Equal(100, images[0].Bounds.Width, 0);
                Assert.Equal(50, images[0].Bounds.Height, 0);
                // The 100 × 50 image is centred in its 100 pt box. It starts 25 pt down, so its
                // bottom is at page.Height − 25 − 50.
                Assert.Equal(page.Height - 75, images[0].Bounds.Bottom, 0);
                Assert.Equal(100, images[1].Bounds.Width, 0);
                Assert.Equal(100, images[1].Bounds.Height, 0);
            }
        }

        [Fact]
        public void TrueTypeStyleIsReadFromTheFontsTables()
        {
            // Parses the bytes as a TTF.Font and returns the style it reports.
            Func<byte[], FontStyle> style = data => new Synetors.Documents.Reports.TTF.Font(new MemoryStream(data)).Style;
            byte[] regular = File.ReadAllBytes(DejaVu + "DejaVuSans.ttf");
            Assert.Equal(FontStyle.Regular, style(regular));
            Assert.Equal(FontStyle.Bold, style(File.ReadAllBytes(DejaVu + "DejaVuSans-Bold.ttf")));

            // Set the italic bit of OS/2 fsSelection.
            int tables = (regular[4] << 8) | regular[5];
            // Table records start after the 12-byte offset table. Each record is 16 bytes and
            // begins with its 4-byte tag; this picks the OS/2 record.
            int entry = Enumerable.Range(0, tables).Select(i => 12 + i * 16)
                .Single(e => System.Text.Encoding.ASCII.GetString(regular, e, 4) == "OS/2");
            // The table's offset is the big-endian 32-bit value in bytes 8–11 of its record.
            int os2 = (regular[entry + 8] << 24) | (regular[entry + 9] << 16) | (regular[entry + 10] << 8) | regular[entry + 11];
            byte[] italic = (byte[])regular.Clone();
            // fsSelection is the 16-bit field at offset 62 of the OS/2 table, stored big-endian,
            // so its low byte is at 63. Bit 0 of that byte marks italic. The table checksums are
            // not updated.
            italic[os2 + 63] |= 0x01;
            Assert.Equal(FontStyle.Italic, style(italic));

            // Four bytes with a version and no table directory must be rejected as invalid data.
            Assert.Throws<InvalidDataException>(() => style(new byte[] { 0, 1, 0, 0 }));

            // Stored metrics read back and write again as the same bytes.
            Func<Synetors.Documents.Reports.TTF.FontSilverlight, byte[]> write = font =>
            {
                MemoryStream stream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(stream);
                // Writes type id 1 before the font data. Id 1 is the id the serializer below maps
                // to FontSilverlight, which lets Deserialize rebuild the font.
                writer.Write(1);
                font.WriteDataTo(writer);
                return stream.ToArray();
            };
            byte[] stored = write(new Synetors.Documents.Reports.TTF.FontSilverlight(new MemoryStream(regular)));
            Synetors.Documents.Reports.Utils.CustomBinarySerializer serializer = new Synetors.Documents.Reports.Utils.CustomBinarySerializer();
            serializer.Register(1, typeof(Synetors.Documents.Reports.TTF.FontSilverlight));
            // The deserialized font must write exactly the same bytes as the font read from the
            // file.
            Assert.Equal(stored, write((Synetors.Documents.Reports.TTF.FontSilverlight)serializer.Deserialize(new MemoryStream(stored))));
        }
    }
}
