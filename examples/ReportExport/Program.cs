/*
 * Builds a report definition in code, runs it over generated sales records and writes the results
 * to the console and to files. NewReport's ObjectDataSource and table both carry the name Sales,
 * which Main also gives the EnumerableExternalDataSource that wraps the list from Sales. Main
 * processes a local session at the definition's page size in pixels and collects the page count,
 * page 1 and any error through callback actions. Texts walks page 1 for label texts, and the same
 * processor then feeds one export per format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Data;
using Instance = Synetors.Reports.Instance;

namespace ReportExport
{
    /// <summary>
    /// Builds a small sales report in code, processes it over a list of records, prints its page
    /// count and the texts of its first page, and exports it to Sales.pdf and Sales.xlsx in the
    /// folder named on the command line.
    /// </summary>
    public static class Program
    {
        public class Sale
        {
            public string Region { get; set; }
            public string Product { get; set; }
            public decimal Amount { get; set; }
        }

        private static Measure Cm(double value)
        {
            return new Measure(value, Unit.Centimeters);
        }

        /// <summary>
        /// Sets only Left, Width and a fixed 0.6 cm Height; the text comes from the expression
        /// through a binding on the Text target, not from the Text property.
        /// </summary>
        private static Label Bound(string expression, double left, double width)
        {
            var label = new Label { Left = Cm(left), Width = Cm(width), Height = Cm(0.6) };
            label.Bindings.Add(new Binding { Target = "Text", Source = expression });
            return label;
        }

        /// <summary>
        /// An A4 report: a page header with the title, a table over Sales grouped on Region (the
        /// region in the group's header row, each product and amount in a detail row, the sum of
        /// the region's amounts in its footer row) and a page footer with the page number.
        /// </summary>
        private static Report NewReport()
        {
            var report = new Report { Name = "Sales" };
            report.PageSettings.PaperSize = new PaperSize { Name = "A4", Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin = new Margin { Left = Cm(1), Top = Cm(1), Right = Cm(1), Bottom = Cm(1) };
            report.DesignTimeSettings.DesignSurfaceWidth = Cm(21);
            report.DataSources.Add(new ObjectDataSource { Name = "Sales" });
            // The sections get the indices 0, 1 and 2 and heights of 1, 2 and 1 cm; the 19 cm
            // width is the 21 cm A4 width less the 1 cm left and right margins.
            report.AddSection(typeof(PageHeaderSection), Cm(1), Cm(19), 0, null);
            report.AddSection(typeof(DetailSection), Cm(2), Cm(19), 1, null);
            report.AddSection(typeof(PageFooterSection), Cm(1), Cm(19), 2, null);
            report.Sections.OfType<PageHeaderSection>().Single().Children.Add(new Label { Text = "Sales by region", Width = Cm(8), Height = Cm(0.8), FontSize = new Measure(14, Unit.Points), FontWeight = FontWeight.Bold });
            // The expression joins literals with the two page globals, so the first of two pages
            // shows "Page 1 of 2".
            report.Sections.OfType<PageFooterSection>().Single().Children.Add(Bound("=\"Page \" + Global.CurrentPage + \" of \" + Global.TotalPages", 0, 5));

            var table = new Table { Width = Cm(8), Height = Cm(2), DataSourceName = "Sales", GridLinesThickness = new Measure(0.5, Unit.Points) };
            table.AddColumn(0, Cm(5));
            table.AddColumn(1, Cm(3));
            table.AddRow(RowType.Detail, 0, Cm(0.6));
            table.AddGroupWithHeaderRow("Region", Cm(0.6), new[] { new GroupExpression { Expression = "=Fields.Region" } }, null, null);
            table.AddGroupFooterRow("Region", Cm(0.6));
            // Binds cells by row type: column 0 shows the region in the group header, the word
            // Total in the group footer and the product in detail rows.
            foreach (var row in table.RowsDefinition.Items)
            {
                string name = row.Type == RowType.GroupHeader ? "=Fields.Region" : row.Type == RowType.GroupFooter ? "=\"Total\"" : "=Fields.Product";
                table.GetCell(row.RowNumber, 0).Bindings.Add(new Binding { Target = "Text", Source = name });
                // The group header's second cell gets no binding; the footer cell sums the
                // region's amounts and each detail cell shows its own amount.
                if (row.Type != RowType.GroupHeader)
                {
                    table.GetCell(row.RowNumber, 1).Bindings.Add(new Binding { Target = "Text", Source = row.Type == RowType.GroupFooter ? "=Sum(Fields.Amount)" : "=Fields.Amount" });
                }
            }
            report.Sections.OfType<DetailSection>().Single().Children.Add(table);
            return report;
        }

        private static List<Sale> Sales()
        {
            var regions = new[] { "North", "South", "East", "West" };
            var products = new[] { "Pens", "Ink", "Paper", "Tea", "Coffee", "Cups" };
            // Amount is 10 + (i % 7) * 5, so it runs from 10 to 40; for i = 8 the record is North,
            // Paper, 15. Because 4 and 6 share the factor 2, each region's 15 records hold only
            // three products: North gets Pens, Coffee and Paper.
            return Enumerable.Range(0, 60).Select(i => new Sale { Region = regions[i % regions.Length], Product = products[i % products.Length], Amount = 10 + i % 7 * 5 }).ToList();
        }

        /// <summary>
        /// The texts of the labels under an item, in the order the item holds them.
        /// </summary>
        private static IEnumerable<string> Texts(Instance.ReportItem item)
        {
            var label = item as Instance.Label;
            if (label != null)
            {
                return new[] { label.Text };
            }
            // Any other item type, and a null item, falls through to no children, so it adds no
            // texts.
            IEnumerable<Instance.ReportItem> children =
                item is Instance.Page ? ((Instance.Page)item).Sections :
                item is Instance.Section ? ((Instance.Section)item).Items :
                item is Instance.Table ? ((Instance.Table)item).Records :
                item is Instance.TableRecord ? ((Instance.TableRecord)item).Fields.Select(f => f.Item) :
                Enumerable.Empty<Instance.ReportItem>();
            return children.SelectMany(Texts);
        }

        public static int Main(string[] args)
        {
            if (args.Length == 0 || string.IsNullOrEmpty(args[0]))
            {
                Console.WriteLine("Usage: ReportExport.exe OUTDIR");
                Console.WriteLine("Writes Sales.pdf and Sales.xlsx, a report of sales grouped by region, to OUTDIR.");
                return 1;
            }
            // Creates the folder and any missing parents; an existing folder is left as it is.
            Directory.CreateDirectory(args[0]);

            Report report = NewReport();
            var data = new IExternalDataSource[] { new EnumerableExternalDataSource("Sales", Sales()) };
            var processor = new ReportProcessor(ReportInstanceSessionManager.CreateNewLocalSession(report, typeof(Program).Assembly, data));
            var settings = report.PageSettings;
            // The page size and margins are passed in pixels, converted from the definition's
            // millimetre and centimetre measures.
            processor.ProcessReport(null, new PageSettingsData
            {
                Width = settings.PaperSize.Width.InPixels, Height = settings.PaperSize.Height.InPixels,
                LeftMargin = settings.Margin.Left.InPixels, TopMargin = settings.Margin.Top.InPixels,
                RightMargin = settings.Margin.Right.InPixels, BottomMargin = settings.Margin.Bottom.InPixels
            });

            int pageCount = 0;
            Instance.Page first = null;
            Exception error = null;
            // pageCount and first keep 0 and null unless the Result callbacks run; an error from
            // either call goes into the one error variable, and the later error replaces the
            // earlier one.
            processor.PageCount(new AsyncReportProcessorAction<int> { Result = n => pageCount = n, AsyncError = e => error = e });
            processor.GetPage(1, new AsyncReportProcessorAction<Instance.Page> { Result = p => first = p, AsyncError = e => error = e });
            if (error != null)
            {
                throw error;
            }
            Console.WriteLine("Pages: " + pageCount);
            // Null and empty texts are dropped before joining; a null first page gives an empty
            // list because Texts matches no type on null.
            Console.WriteLine("Page 1: " + string.Join(" | ", Texts(first).Where(t => !string.IsNullOrEmpty(t))));

            foreach (string format in new[] { "PDF", "XLSX" })
            {
                // The format name also gives the extension: PDF gives Sales.pdf and XLSX gives
                // Sales.xlsx.
                string path = Path.Combine(args[0], "Sales." + format.ToLowerInvariant());
                using (var stream = File.Create(path))
                {
                    // File.Create replaces an existing file; the using block closes it once the
                    // export returns.
                    new ReportExporter(processor).Export(null, stream, format, null, pageCount);
                }
                Console.WriteLine("Wrote " + path);
            }
            return 0;
        }
    }
}
