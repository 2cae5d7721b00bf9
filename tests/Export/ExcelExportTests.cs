/*
 * Builds reports in code, runs them through the report engine over in-memory items and exports
 * them to XLSX or XLS, then reopens the bytes with NPOI to check cells, merges, column widths, row
 * heights, fonts and borders. NewReport and Header assemble report definitions. Process binds the
 * Items and Sales sources and paginates with the report's page settings, and Export writes one
 * format and returns the sheet named Report. Process must run before Export, because the exporter
 * reads the processed report. One test drives the Excel document's layout manager directly to see
 * how item edges become columns, rows and spans.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Data;
using Synetors.Reports.Excel;
using Xunit;
using Color = Synetors.Reports.Color;
using Inst = Synetors.Reports.Instance;
using Label = Synetors.Reports.Label;
using PaperSize = Synetors.Reports.PaperSize;
using Table = Synetors.Reports.Table;

namespace Synetors.Tests.Export
{
    public class ExcelExportTests
    {
        public class Item
        {
            public string Name { get; set; }
            public string Category { get; set; }
            public decimal Amount { get; set; }
        }

        /// <summary>
        /// Two Office items and one Food item. Process always binds them as the Sales source, and
        /// most tests also pass them as Items.
        /// </summary>
        private static readonly Item[] Sales =
        {
            new Item { Name = "Pen", Category = "Office", Amount = 2.5m },
            new Item { Name = "Ink", Category = "Office", Amount = 4m },
            new Item { Name = "Tea", Category = "Food", Amount = 3m },
        };

        private static Measure Cm(double value)
        {
            return new Measure(value, Unit.Centimeters);
        }

        /// <summary>
        /// A label whose Text is bound to the given expression, placed at a left offset and width
        /// in centimetres, and 0.6 cm high like the detail section.
        /// </summary>
        private static Label Bound(string expression, double left, double width)
        {
            var label = new Label { Left = Cm(left), Width = Cm(width), Height = Cm(0.6) };
            label.Bindings.Add(new Binding { Target = "Text", Source = expression });
            return label;
        }

        /// <summary>
        /// A report over Items 19 cm wide: a styled title in its header, each item's name and amount
        /// in its detail section, and in its footer a table over Sales 1 cm from the left, grouped on
        /// Category (the group's name in its header row, each item in a detail row, the group's sum
        /// in its footer row), with 1 pt outer borders and 0.5 pt grid lines.
        /// </summary>
        private static Report NewReport(double width = 19)
        {
            var report = new Report { Name = "Sales", DataSourceName = "Items" };
            report.PageSettings.PaperSize = new PaperSize { Name = "A4", Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin = new Margin { Left = Cm(1), Top = Cm(1), Right = Cm(1), Bottom = Cm(1) };
            // The design surface is the section width plus 2 cm; with width 19 that is the 21 cm
            // A4 width, and the two 1 cm margins leave the section's 19 cm.
            report.DesignTimeSettings.DesignSurfaceWidth = Cm(width + 2);
            report.DataSources.Add(new ObjectDataSource { Name = "Items" });
            report.DataSources.Add(new ObjectDataSource { Name = "Sales" });
            report.AddSection(typeof(ReportHeaderSection), Cm(1), Cm(width), 0, null);
            report.AddSection(typeof(DetailSection), Cm(0.6), Cm(width), 1, null);
            report.AddSection(typeof(ReportFooterSection), Cm(2), Cm(width), 2, null);
            report.Sections.OfType<ReportHeaderSection>().Single().Children.Add(new Label
            {
                Text = "Sales", Width = Cm(8), Height = Cm(1), FontSize = new Measure(14, Unit.Points), FontWeight = FontWeight.Bold,
                Foreground = new Color("Blue"), Background = new Color("Yellow"), BorderColor = new Color("Red"), BorderThickness = new Thickness(new Measure(2, Unit.Points)),
            });
            var detail = report.Sections.OfType<DetailSection>().Single();
            detail.Children.Add(Bound("=Fields.Name", 0, 4));
            detail.Children.Add(Bound("=Fields.Amount", 4, 3));

            var table = new Table { Left = Cm(1), Width = Cm(6), Height = Cm(2), DataSourceName = "Sales", BorderThickness = new Thickness(new Measure(1, Unit.Points)), GridLinesThickness = new Measure(0.5, Unit.Points) };
            table.AddColumn(0, Cm(4));
            table.AddColumn(1, Cm(2));
            table.AddRow(RowType.Detail, 0, Cm(0.6));
            // Grouping on Category adds a header row above the detail row; the next call adds the
            // footer row below it.
            table.AddGroupWithHeaderRow("Category", Cm(0.6), new[] { new GroupExpression { Expression = "=Fields.Category" } }, null, null);
            table.AddGroupFooterRow("Category", Cm(0.6));
            // Each row is bound by its type. Column 0 shows the name, the category or the literal
            // Sum. Column 1 shows the amount or its sum, and stays unbound in the group header.
            foreach (var row in table.RowsDefinition.Items)
            {
                string amount = row.Type == RowType.GroupFooter ? "=Sum(Fields.Amount)" : "=Fields.Amount";
                table.GetCell(row.RowNumber, 0).Bindings.Add(new Binding { Target = "Text", Source = row.Type == RowType.Detail ? "=Fields.Name" : row.Type == RowType.GroupHeader ? "=Fields.Category" : "=\"Sum\"" });
                if (row.Type != RowType.GroupHeader)
                    table.GetCell(row.RowNumber, 1).Bindings.Add(new Binding { Target = "Text", Source = amount });
            }
            report.Sections.OfType<ReportFooterSection>().Single().Children.Add(table);
            return report;
        }

        private static ReportProcessor Process(Report report, params Item[] items)
        {
            // Items gets the items passed in, while Sales is always the three fixed items,
            // whatever the detail data.
            var data = new IExternalDataSource[] { new EnumerableExternalDataSource("Items", items.ToList()), new EnumerableExternalDataSource("Sales", Sales.ToList()) };
            var processor = new ReportProcessor(ReportInstanceSessionManager.CreateNewLocalSession(report, typeof(ExcelExportTests).Assembly, data));
            var settings = report.PageSettings;
            // Paginates with the page size and margins taken from the report's own settings and
            // converted to pixels.
            processor.ProcessReport(null, new PageSettingsData
            {
                Width = settings.PaperSize.Width.InPixels, Height = settings.PaperSize.Height.InPixels,
                LeftMargin = settings.Margin.Left.InPixels, TopMargin = settings.Margin.Top.InPixels,
                RightMargin = settings.Margin.Right.InPixels, BottomMargin = settings.Margin.Bottom.InPixels,
            });
            return processor;
        }

        private static ISheet Export(IReportProcessor processor, string format)
        {
            var stream = new MemoryStream();
            // The exporter writes the processed pages in the named format; the sheet is then
            // looked up by the name Report.
            new ReportExporter(processor).Export(null, stream, format, null, 0);
            stream.Position = 0;
            return WorkbookFactory.Create(stream).GetSheet("Report");
        }

        private static ICell Cell(ISheet sheet, string address)
        {
            // Parses an A1-style address into zero-based indexes, so "C2" gives row 1 and column
            // 2.
            var reference = new NPOI.SS.Util.CellReference(address);
            return sheet.GetRow(reference.Row).GetCell(reference.Col);
        }

        private static List<string> Merges(ISheet sheet)
        {
            // Lists the merged regions as A1-style ranges in the order the sheet stores them; the
            // first test checks the first three of them in order.
            return Enumerable.Range(0, sheet.NumMergedRegions).Select(i => sheet.GetMergedRegion(i).FormatAsString()).ToList();
        }

        [Theory]
        [InlineData("XLSX")]
        [InlineData("XLS")]
        public void AProcessedReportExportsToASheetOfTextsNumbersMergesSizesFontsAndBorders(string format)
        {
            var sheet = Export(Process(NewReport(), Sales), format);

            // WorkbookFactory picks the NPOI class from the bytes, so the type name shows which
            // format was written.
            Assert.Equal(format == "XLSX" ? "XSSFSheet" : "HSSFSheet", sheet.GetType().Name);
            // Columns at every item edge: the table's 1 cm, the names' 4, the amounts' 7 and the
            // title's 8 cm, then what the section has left.
            Assert.Equal(new[] { 1.0, 3, 1, 2, 1, 9 }, Enumerable.Range(0, 6).Select(c => Math.Round(sheet.GetColumnWidth(c) * 7 / 256 * 2.54 / 96, 1)));
            // Row heights are in twips, and 1 cm is about 567 of them, so the 1 cm header row
            // reads 566 and the 0.6 cm detail row reads 340.
            Assert.Equal(new[] { 566, 340 }, new[] { sheet.GetRow(0).Height, sheet.GetRow(1).Height }.Select(h => (int)h));

            var title = Cell(sheet, "A1");
            Assert.Equal("Sales", title.StringCellValue);
            var font = title.CellStyle.GetFont(sheet.Workbook);
            Assert.True(font.IsBold);
            // Font height is in twentieths of a point, so the 14 pt title reads 280.
            Assert.Equal(280, font.FontHeight);
            Assert.Equal(FillPattern.SolidForeground, title.CellStyle.FillPattern);
            // The 2 pt border maps to Thick. The title covers 0 to 8 cm, which is A1:E1, so its
            // right edge lies on E1.
            Assert.Equal(BorderStyle.Thick, title.CellStyle.BorderTop);
            Assert.Equal(BorderStyle.Thick, Cell(sheet, "E1").CellStyle.BorderRight);

            Assert.Equal(new[] { "Pen", "Ink", "Tea" }, new[] { "A2", "A3", "A4" }.Select(a => Cell(sheet, a).StringCellValue));
            // Amounts start at 4 cm, the third column edge, so they fall in column C and keep
            // their numeric type.
            Assert.Equal(CellType.Numeric, Cell(sheet, "C2").CellType);
            Assert.Equal(new[] { 2.5, 4, 3 }, new[] { "C2", "C3", "C4" }.Select(a => Cell(sheet, a).NumericCellValue));

            // The table from row 5: Office, Pen, Ink, Sum 6.5, then Food, Tea, Sum 3.
            Assert.Equal(new[] { "Office", "Pen", "Ink", "Sum", "Food", "Tea", "Sum" }, Enumerable.Range(4, 7).Select(r => sheet.GetRow(r).GetCell(1).StringCellValue));
            // Table column 1 starts at 5 cm, which is column D; only the Office group's rows 6 to
            // 8 are checked.
            Assert.Equal(new[] { 2.5, 4, 6.5 }, Enumerable.Range(5, 3).Select(r => sheet.GetRow(r).GetCell(3).NumericCellValue));
            // The 1 pt outer border maps to Medium on the table's top-left cell B5. The 0.5 pt
            // grid line under the group header maps to Thin, and the table's last row, row 11,
            // gets the outer Medium bottom.
            Assert.Equal(BorderStyle.Medium, Cell(sheet, "B5").CellStyle.BorderTop);
            Assert.Equal(BorderStyle.Medium, Cell(sheet, "B5").CellStyle.BorderLeft);
            Assert.Equal(BorderStyle.Thin, Cell(sheet, "B6").CellStyle.BorderTop);
            Assert.Equal(BorderStyle.Medium, Cell(sheet, "D11").CellStyle.BorderBottom);

            var merges = Merges(sheet);
            Assert.Equal(new[] { "A1:E1", "A2:B2", "C2:D2" }, merges.Take(3));
            // Table column 0 spans 1 to 5 cm, which is columns B and C, so each of its cells is
            // merged across B:C, from the first group header to the last Sum.
            Assert.Contains("B5:C5", merges);
            Assert.Contains("B11:C11", merges);

            // The group header's two cells merged: the cell ends at the table's right edge, so the
            // columns stay and it spans B to D.
            var report = NewReport();
            // Sections[2] is the report footer that holds the table, since NewReport adds it
            // third.
            var table = report.Sections[2].Children.OfType<Table>().Single();
            int header = table.RowsDefinition.Items.First(r => r.Type == RowType.GroupHeader).RowNumber;
            table.MergeCells(new[] { table.GetCell(header, 0), table.GetCell(header, 1) });
            sheet = Export(Process(report, Sales), format);
            Assert.Equal(new[] { 1.0, 3, 1, 2, 1, 9 }, Enumerable.Range(0, 6).Select(c => Math.Round(sheet.GetColumnWidth(c) * 7 / 256 * 2.54 / 96, 1)));
            Assert.Contains("B5:D5", Merges(sheet));
        }

        [Fact]
        public void ATableInAnOuterTablesCellLeavesTheOuterTablesLaterFieldsInTheirCells()
        {
            // An empty table over Sales in the group header's free cell, before the detail rows.
            var report = NewReport();
            var table = report.Sections[2].Children.OfType<Table>().Single();
            int header = table.RowsDefinition.Items.First(r => r.Type == RowType.GroupHeader).RowNumber;
            var inner = new Table { Width = Cm(2), Height = Cm(0.6), DataSourceName = "Sales" };
            inner.AddColumn(0, Cm(2));
            // The group header's column 1 cell is removed so the inner table can take that row and
            // column.
            table.Cells.Remove(table.GetCell(header, 1));
            inner.SetRow(header);
            inner.SetColumn(1);
            table.Cells.Add(inner);
            // Same addresses as in the first test's table: the inner table adds nothing that
            // shifts the outer table's later rows or columns.
            var sheet = Export(Process(report, Sales), "XLSX");
            Assert.Equal(new[] { "Office", "Pen", "Ink", "Sum", "Food", "Tea", "Sum" }, Enumerable.Range(4, 7).Select(r => sheet.GetRow(r).GetCell(1).StringCellValue));
            Assert.Equal(new[] { 2.5, 4, 6.5 }, Enumerable.Range(5, 3).Select(r => sheet.GetRow(r).GetCell(3).NumericCellValue));
        }
        /// <summary>
        /// A report of one header section of the given width holding the labels.
        /// </summary>
        private static Report Header(double width, params Label[] labels)
        {
            // The paper width is the section width plus the two 1 cm margins, so the section fills
            // the printable width exactly.
            var report = new Report { Name = "Header", DataSourceName = "Items" };
            report.PageSettings.PaperSize = new PaperSize { Name = "Wide", Width = Cm(width + 2), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin = new Margin { Left = Cm(1), Top = Cm(1), Right = Cm(1), Bottom = Cm(1) };
            report.DesignTimeSettings.DesignSurfaceWidth = Cm(width + 2);
            report.DataSources.Add(new ObjectDataSource { Name = "Items" });
            report.AddSection(typeof(ReportHeaderSection), Cm(2), Cm(width), 0, null);
            report.AddSection(typeof(DetailSection), Cm(0.6), Cm(width), 1, null);
            foreach (var label in labels)
                report.Sections[0].Children.Add(label);
            return report;
        }

        [Fact]
        public void AColumnWiderThanExcelAllowsIsSplitAndAnOverlappingLabelMovesDown()
        {
            var wide = new Label { Text = "Wide", Width = Cm(60), Height = Cm(0.6) };
            var under = new Label { Text = "Under", Top = Cm(0.3), Width = Cm(4), Height = Cm(0.6) };
            var sheet = Export(Process(Header(66, wide, under)), "XLSX");

            // 60 cm: the 4 cm of the label below, then 56 cm split at 255 characters.
            Assert.Equal(65280, (int)sheet.GetColumnWidth(1));
            Assert.Equal(new[] { 4.0, 47.2, 8.8, 4 }, Enumerable.Range(0, 4).Select(c => Math.Round(sheet.GetColumnWidth(c) * 7 / 256 * 2.54 / 96, 1)));
            // The wide label spans A to C (4 + 47.2 + 8.8 = 60 cm). The label under it overlaps
            // from 0.3 cm, so it moves to row 2 as a whole, and the rows stay two 0.6 cm rows.
            Assert.Equal(new[] { "A1:C1" }, Merges(sheet));
            Assert.Equal("Wide", Cell(sheet, "A1").StringCellValue);
            Assert.Equal("Under", Cell(sheet, "A2").StringCellValue);
            Assert.Equal(new[] { 340, 340 }, new[] { sheet.GetRow(0).Height, sheet.GetRow(1).Height }.Select(h => (int)h));
        }

        [Fact]
        public void ALabelOverlappingAnImageTurnsBothIntoShapesAndTheLayoutGivesEachItemItsCellAndSpan()
        {
            var label = new Label { Text = "Over", Width = Cm(4), Height = Cm(0.6) };
            var report = Header(19, label, new Label { Text = "Aside", Left = Cm(8), Width = Cm(6), Height = Cm(1.2) });
            // The image covers 2 to 5 cm across and 0.3 to 1.3 cm down. It overlaps Over (0 to 4
            // cm, 0 to 0.6 cm) but not Aside (8 to 14 cm).
            report.Sections[0].Children.Add(new Synetors.Reports.Image { Left = Cm(2), Top = Cm(0.3), Width = Cm(3), Height = Cm(1) });
            var processor = Process(report);
            Inst.Fragment fragment = null;
            // Takes the first processed fragment and its first section instance. The callback
            // stores the fragment, so it must have run before GetFragments returns.
            processor.GetFragments(new AsyncReportProcessorAction<IEnumerable<Inst.Fragment>> { Result = f => fragment = f.First() });
            var section = fragment.Items.OfType<Inst.Section>().First();

            // Initialises the document for XLSX and hands it the section; from then on its layout
            // manager holds the computed column widths and row heights.
            var document = new ExcelDocument();
            document.Initialize(null, "XLSX", null, report, null, null);
            document.LayoutManager.Section = section;

            // Keys the items by label text, and the one non-label by Image.
            var items = section.Items.ToDictionary(i => i is Inst.Label ? ((Inst.Label)i).Text : "Image");
            Assert.True(ConvertToShape.GetConvert(items["Over"]));
            Assert.True(ConvertToShape.GetConvert(items["Image"]));
            Assert.False(ConvertToShape.GetConvert(items["Aside"]));
            // Columns at 2, 4, 5 and 8 cm; rows at 0.3, 0.6 and 1.2 cm to the section's 2 cm, the
            // image's bottom at 1.3 cm taking the row edge within 60 twips of it.
            Assert.Equal(new[] { 1133L, 1134, 566, 1702, 3401 }, document.LayoutManager.WorksheetColumnWidths.Take(5));
            // Heights are in twips: 0.3 cm is 170, 0.6 cm is 340 and 0.8 cm is 453.
            Assert.Equal(new[] { 170L, 170, 340, 453 }, document.LayoutManager.RowHeights);
            var cells = items.ToDictionary(p => p.Key, p =>
            {
                // AdjustCellPosition sets Row, Column, RowSpan and ColumnSpan on the layout
                // manager for one item, so they are read right after each call.
                document.LayoutManager.AdjustCellPosition(p.Value);
                return new[] { document.LayoutManager.Row, document.LayoutManager.Column, document.LayoutManager.RowSpan, document.LayoutManager.ColumnSpan };
            });
            // Over covers two rows (0 to 0.6 cm) and two columns (0 to 4 cm). Image starts at the
            // 0.3 cm row and the 2 cm column, reaching 1.2 cm and 5 cm. Aside is one column (8 to
            // 14 cm) and three rows (0 to 1.2 cm).
            Assert.Equal(new[] { 0, 0, 2, 2 }, cells["Over"]);
            Assert.Equal(new[] { 1, 1, 2, 2 }, cells["Image"]);
            Assert.Equal(new[] { 0, 4, 3, 1 }, cells["Aside"]);
        }

        [Fact]
        public void ALabelKeepsTheTypeOfItsValueIsCutToWhatACellHoldsAndWithoutTextIsSkipped()
        {
            var report = NewReport();
            // 40000 characters exceed the 32767 a cell holds. The label sits at 8 cm, right of the
            // title's A to E, so it lands in F1.
            report.Sections[0].Children.Add(new Label { Text = new string('x', 40000), Left = Cm(8), Width = Cm(4), Height = Cm(1) });
            // The amount's text is formatted ("2.50 EUR"); its cell keeps the number.
            ((Label)report.Sections[1].Children[1]).Format = "0.00 EUR";
            // A fourth item with no name falls in row 5.
            var sheet = Export(Process(report, Sales.Concat(new[] { new Item { Category = "Food", Amount = 1 } }).ToArray()), "XLSX");

            Assert.Equal(32767, Cell(sheet, "F1").StringCellValue.Length);
            Assert.Equal(CellType.Numeric, Cell(sheet, "C2").CellType);
            Assert.Equal(2.5, Cell(sheet, "C2").NumericCellValue);
            // The item without a name has its amount and no name.
            Assert.Equal(1, Cell(sheet, "C5").NumericCellValue);
            Assert.Null(Cell(sheet, "A5"));
            Assert.DoesNotContain("A5:B5", Merges(sheet));
        }
    }
}
