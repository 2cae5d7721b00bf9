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
using Xunit;
using PdfDocument = UglyToad.PdfPig.PdfDocument;
using Page = UglyToad.PdfPig.Content.Page;

namespace Synetors.Tests.Export
{
    public class PdfExportTests
    {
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
        /// A4 report over Items: a report header with a styled title, an embedded picture and a
        /// line, a page header, a detail label per record and a report footer with a table.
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
            header.Add(new Image { ImageName = "logo.png", Left = Cm(10), Width = Cm(4), Height = Cm(4), Sizing = ImageSizing.FitProportional });
            header.Add(new HorizontalLine { Top = Cm(3), Width = Cm(8), Height = Cm(0.5), LineStyle = LineStyle.Dash });

            var pageHeader = new Label { Width = Cm(5), Height = Cm(0.6) };
            pageHeader.Bindings.Add(new Binding { Target = "Text", Source = "=\"Page \" + Global.CurrentPage" });
            report.Sections.OfType<PageHeaderSection>().Single().Children.Add(pageHeader);
            var detail = new Label { Width = Cm(5), Height = Cm(0.6) };
            detail.Bindings.Add(new Binding { Target = "Text", Source = "=Fields.Name" });
            report.Sections.OfType<DetailSection>().Single().Children.Add(detail);

            // A table of a header row whose first cell spans both columns and a detail row.
            report.DataSources.Add(new ObjectDataSource { Name = "Sales" });
            var table = new Table { Width = Cm(8), Height = Cm(1.2), DataSourceName = "Sales", GridLinesThickness = new Measure(1, Unit.Points) };
            table.AddColumn(0, Cm(3));
            table.AddColumn(1, Cm(5));
            table.AddRow(RowType.Header, 0, Cm(0.6));
            table.AddRow(RowType.Detail, 1, Cm(0.6));
            table.MergeCells(new[] { table.GetCell(0, 0), table.GetCell(0, 1) });
            ((Label)table.GetCell(0, 0)).Text = "Totals";
            table.GetCell(1, 0).Bindings.Add(new Binding { Target = "Text", Source = "=Fields.Name" });
            table.GetCell(1, 1).Bindings.Add(new Binding { Target = "Text", Source = "=Fields.Amount" });
            report.Sections.OfType<ReportFooterSection>().Single().Children.Add(table);
            return report;
        }

        private static ReportProcessor Process(Report report, int count)
        {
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
            processor.PageCount(new AsyncReportProcessorAction<int> { Result = n => count = n });
            return count;
        }

        private static PdfDocument Export(ReportProcessor processor, params EmbeddedFont[] fonts)
        {
            var stream = new MemoryStream();
            new ReportExporter(processor).Export(null, stream, "PDF", fonts, PageCount(processor));
            return PdfDocument.Open(stream.ToArray());
        }

        private static Word Word(Page page, string text)
        {
            return page.GetWords().First(w => w.Text == text);
        }

        [Fact]
        public void AProcessedReportExportsToPdfWithItsPagesTheirSizeAndTheLabelsTexts()
        {
            var processor = Process(NewReport(), 120);
            int count = PageCount(processor);
            Assert.True(count >= 3);
            using (var pdf = Export(processor))
            {
                Assert.Equal(count, pdf.NumberOfPages);
                Assert.All(pdf.GetPages(), p => Assert.Equal(595.3, p.Width, 0));
                Assert.All(pdf.GetPages(), p => Assert.Equal(841.9, p.Height, 0));
                var first = pdf.GetPage(1).GetWords().Select(w => w.Text).ToList();
                Assert.Equal(new[] { "Stock", "list", "Item1", "Item2" }, first.Take(4));
                Assert.Single(pdf.GetPage(1).GetImages());
                Assert.Equal(new[] { "Page", "2", "Item31" }, pdf.GetPage(2).GetWords().Select(w => w.Text).Take(3));
                var last = pdf.GetPage(count).GetWords().Select(w => w.Text).ToList();
                Assert.Contains("Item120", last);
                Assert.Contains("Totals", last);
            }
        }
    }
}
