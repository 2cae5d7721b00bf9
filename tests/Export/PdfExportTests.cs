/*
 * Builds an A4 report with a title, pictures, a dashed line, a page header, detail labels and a
 * table, processes it over generated items and exports it to PDF or XPS. The output is then opened
 * with PdfPig or as a zip to check pages, texts, fonts, pictures, lines and clips. Process creates
 * the Items and Sales sources and paginates. PageCount asks the processor for the page count, and
 * the exports pass it on to the exporter. Font tests read DejaVu files from a fixed system
 * directory, and one packs them into a font collection in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Data;
using Synetors.Reports.Pdf;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Graphics.Operations.PathConstruction;
using UglyToad.PdfPig.Graphics.Operations.ClippingPaths;
using UglyToad.PdfPig.Graphics.Operations.SpecialGraphicsState;
using Xunit;
using PdfDocument = UglyToad.PdfPig.PdfDocument;
using Page = UglyToad.PdfPig.Content.Page;

namespace Synetors.Tests.Export
{
    public class PdfExportTests
    {
        /// <summary>
        /// Fixed directory where the DejaVu TrueType files must exist; the font tests read from it
        /// directly.
        /// </summary>
        private const string DejaVu = "/usr/share/fonts/truetype/dejavu/";

        public class Item
        {
            public string Name { get; set; }
            public int Amount { get; set; }
        }

        private static Measure Cm(double value)
        {
            return new Measure(value, Unit.Centimeters);
        }

        private static byte[] Png(int width, int height)
        {
            // A solid SteelBlue picture of the given pixel size, encoded as PNG bytes. 200 × 100
            // gives the 2:1 ratio that the FitProportional check depends on.
            using (var bitmap = new System.Drawing.Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    g.Clear(System.Drawing.Color.SteelBlue);
                }
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A4 report over Items: a report header with a styled title, an embedded picture shown
        /// twice and a dashed line, a page header, a detail label per record and a report footer
        /// with a table over Sales.
        /// </summary>
        private static Report NewReport()
        {
            var report = new Report { Name = "Items", DataSourceName = "Items" };
            report.PageSettings.PaperSize = new PaperSize { Name = "A4", Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin = new Margin { Left = Cm(1), Top = Cm(1), Right = Cm(1), Bottom = Cm(1) };
            report.DesignTimeSettings.DesignSurfaceWidth = Cm(19);
            report.DataSources.Add(new ObjectDataSource { Name = "Items" });
            report.AddSection(typeof(ReportHeaderSection), Cm(4), Cm(19), 0, null);
            report.AddSection(typeof(PageHeaderSection), Cm(1), Cm(19), 1, null);
            report.AddSection(typeof(DetailSection), Cm(0.6), Cm(19), 2, null);
            report.AddSection(typeof(ReportFooterSection), Cm(3), Cm(19), 3, null);

            var header = report.Sections.OfType<ReportHeaderSection>().Single().Children;
            header.Add(new Label
            {
                Text = "Stock list", Width = Cm(8), Height = Cm(1.2), FontFamily = "DejaVu Sans", FontSize = new Measure(14, Unit.Points),
                FontWeight = FontWeight.Bold, Foreground = new Color("#C80000"), Background = new Color("LightGray"),
                BorderColor = new Color("Black"), BorderThickness = new Thickness(new Measure(1, Unit.Points)),
                Padding = new Thickness(new Measure(4, Unit.Points)), HorizontalTextAlignment = TextAlign.Center, VerticalTextAlignment = VerticalAlign.Middle
            });
            report.EmbeddedImages.Add(new EmbeddedImage { Name = "logo.png", ImageData = Png(200, 100) });
            // The same embedded picture is used twice: a 4 cm square box at 10 cm, fitted
            // proportionally, and a 3 cm square at 15 cm, stretched to fit.
            header.Add(new Image { ImageName = "logo.png", Left = Cm(10), Width = Cm(4), Height = Cm(4), Sizing = ImageSizing.FitProportional });
            header.Add(new Image { ImageName = "logo.png", Left = Cm(15), Width = Cm(3), Height = Cm(3), Sizing = ImageSizing.Fit });
            header.Add(new HorizontalLine { Top = Cm(3), Width = Cm(8), Height = Cm(0.5), LineStyle = LineStyle.Dash });

            var pageHeader = new Label { Width = Cm(5), Height = Cm(0.6) };
            // The page header shows the word Page followed by the current page number.
            pageHeader.Bindings.Add(new Binding { Target = "Text", Source = "=\"Page \" + Global.CurrentPage" });
            report.Sections.OfType<PageHeaderSection>().Single().Children.Add(pageHeader);
            var detail = new Label { Width = Cm(5), Height = Cm(0.6) };
            detail.Bindings.Add(new Binding { Target = "Text", Source = "=Fields.Name" });
            report.Sections.OfType<DetailSection>().Single().Children.Add(detail);

            // A table of a header row whose right-aligned first cell spans both columns, and a
            // detail row.
            report.DataSources.Add(new ObjectDataSource { Name = "Sales" });
            var table = new Table { Width = Cm(8), Height = Cm(1.2), DataSourceName = "Sales", GridLinesThickness = new Measure(1, Unit.Points) };
            table.AddColumn(0, Cm(3));
            table.AddColumn(1, Cm(5));
            table.AddRow(RowType.Header, 0, Cm(0.6));
            table.AddRow(RowType.Detail, 1, Cm(0.6));
            // Merging joins both header cells into cell (0, 0), so its right-aligned text spans
            // the full 8 cm.
            table.MergeCells(new[] { table.GetCell(0, 0), table.GetCell(0, 1) });
            ((Label)table.GetCell(0, 0)).Text = "Totals";
            ((Label)table.GetCell(0, 0)).HorizontalTextAlignment = TextAlign.Right;
            table.GetCell(1, 0).Bindings.Add(new Binding { Target = "Text", Source = "=Fields.Name" });
            table.GetCell(1, 1).Bindings.Add(new Binding { Target = "Text", Source = "=Fields.Amount" });
            report.Sections.OfType<ReportFooterSection>().Single().Children.Add(table);
            return report;
        }

        private static ReportProcessor Process(Report report, int count)
        {
            // Items are Item1 to ItemN with amounts 1 to N; Sales reuses the first three.
            var items = Enumerable.Range(1, count).Select(i => new Item { Name = "Item" + i, Amount = i }).ToList();
            var processor = new ReportProcessor(ReportInstanceSessionManager.CreateNewLocalSession(report, typeof(PdfExportTests).Assembly, new IExternalDataSource[] { new EnumerableExternalDataSource("Items", items), new EnumerableExternalDataSource("Sales", items.Take(3)) }));
            var settings = report.PageSettings;
            processor.ProcessReport(null, new PageSettingsData
            {
                Width = settings.PaperSize.Width.InPixels, Height = settings.PaperSize.Height.InPixels,
                LeftMargin = settings.Margin.Left.InPixels, TopMargin = settings.Margin.Top.InPixels,
                RightMargin = settings.Margin.Right.InPixels, BottomMargin = settings.Margin.Bottom.InPixels
            });
            return processor;
        }

        private static int PageCount(ReportProcessor processor)
        {
            int count = 0;
            // The callback stores the count, which is read after the call, so the result must be
            // delivered before PageCount returns.
            processor.PageCount(new AsyncReportProcessorAction<int> { Result = n => count = n });
            return count;
        }

        /// <summary>
        /// The report with a 90 x 30 px PNG (67.5 x 22.5 pt), blue with its right half
        /// transparent, centred (CenterImage) in a 2 x 1 cm box under the title.
        /// </summary>
        private static ReportProcessor CentredPicture()
        {
            var report = NewReport();
            // A new Bitmap is 32-bit ARGB with transparent pixels, so only the left 45 columns
            // painted here are opaque.
            using (var bitmap = new System.Drawing.Bitmap(90, 30))
            using (var stream = new MemoryStream())
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    g.FillRectangle(System.Drawing.Brushes.SteelBlue, 0, 0, 45, 30);
                }
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                report.EmbeddedImages.Add(new EmbeddedImage { Name = "half.png", ImageData = stream.ToArray() });
            }
            report.Sections.OfType<ReportHeaderSection>().Single().Children.Add(
                new Image { ImageName = "half.png", Top = Cm(1.5), Width = Cm(2), Height = Cm(1), Sizing = ImageSizing.CenterImage });
            return Process(report, 3);
        }

        private static PdfDocument Export(ReportProcessor processor, params EmbeddedFont[] fonts)
        {
            var stream = new MemoryStream();
            // Passes the fonts to embed and the processor's page count, then opens the whole
            // output with PdfPig.
            new ReportExporter(processor).Export(null, stream, "PDF", fonts, PageCount(processor));
            return PdfDocument.Open(stream.ToArray());
        }

        private static Word Word(Page page, string text)
        {
            // Finds the first word on the page with exactly this text; First throws if there is
            // none, which fails the test.
            return page.GetWords().First(w => w.Text == text);
        }

        [Fact]
        public void AProcessedReportExportsToPdfWithItsPagesTheirSizeAndTheLabelsTexts()
        {
            // 120 items in 0.6 cm detail rows need several pages.
            var processor = Process(NewReport(), 120);
            int count = PageCount(processor);
            Assert.True(count >= 3);
            using (var pdf = Export(processor))
            {
                Assert.Equal(count, pdf.NumberOfPages);
                // A4 in points (72 per 25.4 mm): 210 mm is 595.3 and 297 mm is 841.9.
                Assert.All(pdf.GetPages(), p => Assert.Equal(595.3, p.Width, 0));
                Assert.All(pdf.GetPages(), p => Assert.Equal(841.9, p.Height, 0));
                var first = pdf.GetPage(1).GetWords().Select(w => w.Text).ToList();
                Assert.Equal(new[] { "Stock", "list", "Item1", "Item2" }, first.Take(4));
                Assert.Equal(2, pdf.GetPage(1).GetImages().Count());
                // Page 2 starts with its page header and then Item31, so page 1 held Item1 to
                // Item30.
                Assert.Equal(new[] { "Page", "2", "Item31" }, pdf.GetPage(2).GetWords().Select(w => w.Text).Take(3));
                var last = pdf.GetPage(count).GetWords().Select(w => w.Text).ToList();
                Assert.Contains("Item120", last);
                // The table in the report footer comes on the last page, after the last detail
                // row.
                Assert.Contains("Totals", last);
            }
        }

        [Fact]
        public void AnEmbeddedFontIsTheLabelsFontInThePdf()
        {
            var report = NewReport();
            var title = report.Sections.OfType<ReportHeaderSection>().Single().Children.OfType<Label>().Single();
            title.FontFamily = "Report Face";
            // Bold italic is asked for; the font has no italic, so its bold face is taken as it is.
            title.FontStyle = FontStyle.Italic;
            var face = new EmbeddedFont { Name = "Report Face" };
            face.AddTtfFontData(File.ReadAllBytes(DejaVu + "DejaVuSerif.ttf"));
            face.AddTtfFontData(File.ReadAllBytes(DejaVu + "DejaVuSerif-Bold.ttf"));
            using (var pdf = Export(Process(report, 3), face))
            {
                Page page = pdf.GetPage(1);
                Assert.EndsWith("DejaVu Serif,Bold", Word(page, "Stock").Letters[0].FontName);
                // A family that no embedded font names is written by its name, which resolves to
                // the installed fonts.
                Assert.Contains("DejaVu Sans", Word(page, "Item1").Letters[0].FontName);
            }
        }

        [Fact]
        public void TheRenderersMapLabelsTablesPicturesAndLinesAsTheItemsSay()
        {
            using (var pdf = Export(Process(NewReport(), 3)))
            {
                Page first = pdf.GetPage(1);
                // The 1 cm margin is 28.35 pt. PDF y grows upward, so the top of the content is
                // the page height minus the margin.
                double top = first.Height - 28.35;

                // The title: bold, red, centred in its 8 cm box at the left margin and in the
                // middle of its 1.2 cm height; its 1 pt border drawn 2 pt wide.
                Word stock = Word(first, "Stock"), list = Word(first, "list");
                Assert.Contains("Bold", stock.Letters[0].FontName);
                var (red, green, blue) = stock.Letters[0].Color.ToRGBValues();
                // #C80000 is 200 red with no green or blue.
                Assert.Equal(200 / 255.0, red, 2);
                Assert.Equal(0, green + blue, 2);
                // The 8 cm box (226.8 pt) starts at the margin, so its centre is 28.35 + 113.4 pt;
                // the two words' outer edges must centre there.
                Assert.Equal(28.35 + 113.4, (stock.BoundingBox.Left + list.BoundingBox.Right) / 2, 0);
                // Half of the 1.2 cm height is about 17 pt below the top; 3 pt either way is
                // allowed.
                Assert.InRange((stock.BoundingBox.Top + stock.BoundingBox.Bottom) / 2, top - 17 - 3, top - 17 + 3);
                Assert.Contains(first.Operations.OfType<UglyToad.PdfPig.Graphics.Operations.General.SetLineWidth>(), o => o.Width == 2);

                // FitProportional: the 2:1 picture fills the 4 cm width, half as high, centred
                // vertically; Fit stretches it over its 3 cm square.
                var pictures = first.GetImages().OrderBy(i => i.Bounds.Left).ToList();
                Assert.Equal(2, pictures.Count);
                // 10 cm is 283.5 pt. The 2:1 picture fitted into the 4 cm (113.4 pt) square is 114
                // wide and 57 high, which leaves 1 cm (28.35 pt) above it.
                Assert.Equal(28.35 + 283.5, pictures[0].Bounds.Left, 0);
                Assert.Equal(114, pictures[0].Bounds.Width, 0);
                Assert.Equal(57, pictures[0].Bounds.Height, 0);
                Assert.Equal(top - 28.35, pictures[0].Bounds.Top, 0);
                // 3 cm is about 85 pt in both directions, since Fit ignores the 2:1 ratio.
                Assert.Equal(85, pictures[1].Bounds.Width, 0);
                Assert.Equal(85, pictures[1].Bounds.Height, 0);

                // The dashed line.
                Assert.Contains(first.Operations.OfType<UglyToad.PdfPig.Graphics.Operations.General.SetLineDashPattern>(), o => o.Pattern.Array.Count > 0);

                // The table: its second column starts 3 cm in; the header cell spans both columns,
                // so its right-aligned text ends at the table's 8 cm right edge.
                Page second = pdf.GetPage(2);
                // The 1 in the first detail row's Amount cell starts 3 cm (85 pt) past the margin,
                // with 6 pt allowed for padding.
                Assert.InRange(Word(second, "1").BoundingBox.Left, 28.35 + 85, 28.35 + 85 + 6);
                // 8 cm is 226.8 pt; the right-aligned text must end within 8 pt of that edge.
                Assert.InRange(Word(second, "Totals").BoundingBox.Right, 28.35 + 226.8 - 8, 28.35 + 226.8);
                // The 1 pt grid lines are drawn at width 1.
                Assert.Contains(second.Operations.OfType<UglyToad.PdfPig.Graphics.Operations.General.SetLineWidth>(), o => o.Width == 1);
            }
        }

        [Fact]
        public void ACentredPictureLargerThanItsBoxIsClippedToTheBox()
        {
            using (var pdf = Export(CentredPicture()))
            {
                // The clip where the 67.5 pt picture is drawn: q and Q save and restore it, W* cuts
                // it at the right edge of the path just built.
                var saved = new Stack<double>();
                // clip is the right edge of the current clip, path is the rightmost x of the path
                // being built, and atPicture is the clip in effect when the picture is drawn.
                double clip = double.MaxValue, path = 0, atPicture = 0;
                foreach (var op in pdf.GetPage(1).Operations)
                {
                    if (op is Push) saved.Push(clip);
                    else if (op is Pop) clip = saved.Pop();
                    else if (op is BeginNewSubpath m) path = m.X;
                    else if (op is AppendStraightLineSegment l) path = Math.Max(path, l.X);
                    else if (op is ModifyClippingByEvenOddIntersect) clip = Math.Min(clip, path);
                    else if (op is ModifyCurrentTransformationMatrix cm && cm.Value[0] == 67.5) atPicture = clip;
                }
                // The clip ends at the left margin plus the box's 2 cm (56.69 pt), not at the
                // picture's wider edge.
                Assert.Equal(28.35 + 56.69, atPicture, 1);
            }
        }

        [Fact]
        public void APicturesTransparentPartsStayTransparentInTheXps()
        {
            var processor = CentredPicture();
            var stream = new MemoryStream();
            new ReportExporter(processor).Export(null, stream, "XPS", null, PageCount(processor));
            using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(stream.ToArray())))
            {
                // Every PNG entry is decoded, and the picture is the one that is 90 pixels wide.
                var bitmaps = zip.Entries.Where(e => e.FullName.EndsWith(".png")).Select(e => new System.Drawing.Bitmap(e.Open()));
                var picture = bitmaps.Single(b => b.Width == 90);
                // Pixel (20, 15) lies in the painted left half and stays SteelBlue; (70, 15) lies
                // in the right half and must keep alpha 0.
                Assert.Equal(System.Drawing.Color.SteelBlue.ToArgb(), picture.GetPixel(20, 15).ToArgb());
                Assert.Equal(0, picture.GetPixel(70, 15).A);
            }
        }

        private static byte[] Collection(params byte[][] fonts)
        {
            // read and put handle 4-byte big-endian integers. put overwrites bytes already in the
            // list, so each slot is reserved before it is filled.
            Func<byte[], int, int> read = (data, at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
            Action<List<byte>, int, int> put = (list, at, value) => { for (int i = 0; i < 4; i++) list[at + i] = (byte)(value >> (24 - 8 * i)); };
            // Reserves three header words (the third is the font count) plus one 4-byte directory
            // offset per font; with 4 fonts that is 28 bytes.
            var output = new List<byte>(new byte[12 + 4 * fonts.Length]);
            put(output, 0, 0x74746366);
            put(output, 4, 0x00010000);
            put(output, 8, fonts.Length);
            for (int f = 0; f < fonts.Length; f++)
            {
                // Bytes 4 and 5 of each font give its table count. Its directory, a 12-byte head
                // plus 16-byte records, is copied unchanged to the current end of the output.
                int tables = (fonts[f][4] << 8) | fonts[f][5], directory = output.Count;
                put(output, 12 + 4 * f, directory);
                output.AddRange(fonts[f].Take(12 + 16 * tables));
                for (int entry = 12; entry < 12 + 16 * tables; entry += 16)
                {
                    // Each record's offset field (bytes 8 to 11) is pointed at where that table's
                    // data now starts. Then as many bytes as the length at bytes 12 to 15 are
                    // copied from the source offset and padded to a multiple of 4.
                    put(output, directory + entry + 8, output.Count);
                    output.AddRange(fonts[f].Skip(read(fonts[f], entry + 8)).Take(read(fonts[f], entry + 12)));
                    output.AddRange(new byte[(4 - output.Count % 4) % 4]);
                }
            }
            return output.ToArray();
        }

        [Fact]
        public void EachFontOfACollectionOrAFileIsRegisteredByItsStyleAndWeight()
        {
            string[] files = { "DejaVuSans.ttf", "DejaVuSans-Bold.ttf", "DejaVuSans-Oblique.ttf", "DejaVuSans-BoldOblique.ttf" };
            var font = new EmbeddedFont { Name = "Sans" };
            // Regular, bold, oblique and bold oblique, in that order, so slot i should hold the
            // i-th file.
            font.AddTtcFontData(Collection(files.Select(f => File.ReadAllBytes(DejaVu + f)).ToArray()));
            var slots = new[]
            {
                font.GetFontData(FontStyle.Normal, FontWeight.Normal), font.GetFontData(FontStyle.Normal, FontWeight.Bold),
                font.GetFontData(FontStyle.Italic, FontWeight.Normal), font.GetFontData(FontStyle.Italic, FontWeight.Bold)
            };
            // Each slot holds the font of the collection with that style, as its own TrueType file.
            var expected = new[] { 0, 1, 2, 3 }.Select(i => (Synetors.Documents.Reports.Graphics.FontStyle)i);
            // The bytes in each slot are parsed as a TrueType font, and each must report the style
            // that matches its position.
            Assert.Equal(expected, slots.Select(data => new Synetors.Documents.Reports.TTF.Font(new MemoryStream(data)).Style));
            // Each extracted font must be exactly as long as its source file.
            Assert.Equal(files.Select(f => new FileInfo(DejaVu + f).Length), slots.Select(data => (long)data.Length));

            var single = new EmbeddedFont { Name = "Serif" };
            single.AddTtfFontData(File.ReadAllBytes(DejaVu + "DejaVuSerif-Italic.ttf"));
            // A single italic file fills only the italic, normal-weight slot.
            Assert.NotNull(single.GetFontData(FontStyle.Italic, FontWeight.Normal));
            Assert.Null(single.GetFontData(FontStyle.Normal, FontWeight.Normal));
        }

        [Fact]
        public void AFormatThatNoDocumentExportsIsRefusedWithAnEngineException()
        {
            var processor = Process(NewReport(), 3);
            var stream = new MemoryStream();
            // DOCX is not a format any document exports, so Export throws holding a single
            // ExporterEngineError and leaves the stream empty.
            var error = Assert.Throws<EngineException>(() => new ReportExporter(processor).Export(null, stream, "DOCX", null, PageCount(processor)));
            Assert.IsType<ExporterEngineError>(error.Errors.Single());
            Assert.Equal(0, stream.Length);
        }

        [Fact]
        public void AProcessedReportExportsToXpsWithAFixedPageForEachPageHoldingItsTextsFontsAndImages()
        {
            var processor = Process(NewReport(), 120);
            int count = PageCount(processor);
            var stream = new MemoryStream();
            new ReportExporter(processor).Export(null, stream, "XPS", null, count);
            using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(stream.ToArray())))
            {
                System.Xml.Linq.XNamespace xps = "http://schemas.microsoft.com/xps/2005/06";
                // Sorting by name length, then by name, keeps numbered page names in numeric
                // order; for example, a two-digit name comes after every one-digit one.
                var pages = zip.Entries.Where(e => e.FullName.EndsWith(".fpage")).OrderBy(e => e.FullName.Length).ThenBy(e => e.FullName).ToList();
                Assert.Equal(count, pages.Count);
                System.Xml.Linq.XDocument first;
                using (var page = pages[0].Open())
                {
                    first = System.Xml.Linq.XDocument.Load(page);
                }
                var texts = first.Descendants(xps + "Glyphs").Select(g => g.Attribute("UnicodeString").Value).ToList();
                // Glyph runs hold the text: the title as one run, then the first detail row.
                Assert.Equal(new[] { "Stock list", "Item1" }, texts.Take(2));
                Assert.Equal(2, first.Descendants(xps + "ImageBrush").Count());
                // At least one part with the .odttf extension holds an embedded font.
                Assert.Contains(zip.Entries, e => e.FullName.EndsWith(".odttf"));
            }
        }
    }
}
