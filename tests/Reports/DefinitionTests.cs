/*
 * Exercises the report definition model through its public API: table editing (merge, split,
 * delete), adding and removing report sections and groups, an XML round trip of a whole report,
 * parameter value validation and ordering, page and paper geometry, embedded font storage and
 * visitor traversal order. The builders NewTable and NewReport return fresh fixtures for each
 * fact, so no test sees another's changes, and NewReport builds its table with NewTable. Within a
 * fact the steps mutate one fixture in sequence, so each asserted count depends on every step
 * before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Reports;
using InternalEngineException = Synetors.Reports.Engine.InternalEngineException;
using Synetors.Reports.Expressions;
using Xunit;

namespace Synetors.Tests.Reports
{
    public class DefinitionTests
    {
        /// <summary>
        /// Shorthand for the centimetre measures used for every size in the fixtures.
        /// </summary>
        private static Measure Cm(double value)
        {
            return new Measure(value, Unit.Centimeters);
        }

        /// <summary>
        /// A table of three columns with a header row, a detail row and the group G around the
        /// detail: rows Header, GroupHeader(G), Detail, GroupFooter(G).
        /// </summary>
        private static Table NewTable()
        {
            // The 1 cm width is not kept: after three 2 cm columns the first fact expects 6 cm, so
            // adding columns drives the table width.
            var table = new Table { Width = Cm(1), Height = Cm(1) };
            for (int i = 0; i < 3; i++)
            {
                table.AddColumn(i, Cm(2));
            }
            table.AddRow(RowType.Header, 0, Cm(1));
            table.AddRow(RowType.Detail, 1, Cm(1));
            // The group header is placed directly before the detail row (another fact sees
            // AddGroupWithHeaderRow return index 1), and the footer below follows the detail.
            table.AddGroupWithHeaderRow("G", Cm(1), null, null, null);
            table.AddGroupFooterRow("G", Cm(1));
            return table;
        }

        /// <summary>
        /// Casts to Label because the fixture cells are labels; the walker fact also counts them as
        /// "visit Label".
        /// </summary>
        private static Label At(Table table, int row, int column)
        {
            return (Label)table.GetCell(row, column);
        }

        [Fact]
        public void TableExtensionsBuildMergeSplitAndDeleteCells()
        {
            var table = NewTable();
            Assert.Equal(new List<RowType> { RowType.Header, RowType.GroupHeader, RowType.Detail, RowType.GroupFooter },
                table.RowsDefinition.Items.Select(r => r.Type).ToList());
            // Four rows by three columns gives 12 cells.
            Assert.Equal(12, table.Cells.Count);
            // Compared in pixels to 3 decimals, so unit conversion rounding does not fail the
            // check.
            Assert.Equal(new Measure(6, Unit.Centimeters).InPixels, table.Width.InPixels, 3);
            Assert.Equal("G", table.RowsDefinition.Groups.Single().Name);
            // The detail is nested as the only child of group G.
            Assert.True(table.RowsDefinition.Groups[0].Children.Single().IsDetail);
            Assert.Same(table, table.Cells[0].Parent);

            var first = At(table, 0, 0);
            // A red background is set here so the later split and format copy have something
            // visible to carry over.
            first.Background = new Color("Red");
            var header = new List<ReportItem> { first, At(table, 0, 1) };
            Assert.True(table.CanBeMerged(header));
            // Merging keeps the first cell with span 2 and drops the covered cell, so 12 becomes
            // 11.
            table.MergeCells(header);
            Assert.Equal(2, first.GetColumnSpan());
            Assert.Equal(11, table.Cells.Count);

            // Splitting restores span 1 and recreates cell (0,1) with the background of the cell
            // it came from.
            table.SplitCell(first);
            Assert.Equal(1, Cell.GetColumnSpan(first));
            Assert.Equal(new Color("Red"), At(table, 0, 1).Background);

            var target = new Label();
            // Cell (2,2) in the detail row was never formatted, so copying it leaves the target's
            // background at its default value; copying from the red cell then sets it.
            TableExtensions.CopyCellFormat(At(table, 2, 2), target);
            Assert.True(Label.BackgroundProperty.HasDefaultValue(target));
            TableExtensions.CopyCellFormat(first, target);
            Assert.Equal(new Color("Red"), target.Background);

            // Column 2 is removed from all four rows, so 12 cells become 8 and the width drops
            // from 6 cm to 4 cm.
            table.DeleteColumn(2);
            Assert.Equal(2, table.ColumnsDefinition.Items.Count);
            Assert.Equal(8, table.Cells.Count);
            Assert.Equal(Cm(4).InPixels, table.Width.InPixels, 3);

            // Deleting G removes its header and footer rows (2 rows by 2 columns leaves 4 cells),
            // renumbers the remaining rows to 0 and 1 and leaves the detail group as the only
            // group.
            table.DeleteGroup("G");
            Assert.Equal(new List<RowType> { RowType.Header, RowType.Detail }, table.RowsDefinition.Items.Select(r => r.Type).ToList());
            Assert.True(table.RowsDefinition.Groups.Single().IsDetail);
            Assert.Equal(4, table.Cells.Count);
            Assert.Equal(new[] { 0, 1 }, table.Cells.Select(c => c.GetRow()).Distinct().OrderBy(r => r));

            // With only the detail left, its row number and every cell's row shift down to 0.
            table.DeleteRow(0);
            Assert.Equal(RowType.Detail, table.RowsDefinition.Items.Single().Type);
            Assert.Equal(0, table.RowsDefinition.Items[0].RowNumber);
            Assert.All(table.Cells, c => Assert.Equal(0, c.GetRow()));

            // The header row of a grouped table goes without touching the groups.
            var grouped = NewTable();
            // Removing the header row leaves three rows of three cells, and the group rows stay in
            // place.
            grouped.DeleteRow(0);
            Assert.Equal(new List<RowType> { RowType.GroupHeader, RowType.Detail, RowType.GroupFooter }, grouped.RowsDefinition.Items.Select(r => r.Type).ToList());
            Assert.Equal(9, grouped.Cells.Count);
        }

        [Fact]
        public void CanBeMergedRefusesSelectionsThatAreNoRectangleOfOneRowKind()
        {
            var table = NewTable();
            // A second detail row is inserted at index 3, so rows 2 and 3 are both detail rows.
            table.AddRow(RowType.Detail, 3, Cm(1));
            // A full 2 by 2 block of detail cells is mergeable; the three-cell L shape below is
            // not a rectangle, and the pair in column 2 spans a header and a group header row,
            // which are different kinds.
            Assert.True(table.CanBeMerged(new List<ReportItem> { At(table, 2, 0), At(table, 2, 1), At(table, 3, 0), At(table, 3, 1) }));
            Assert.False(table.CanBeMerged(new List<ReportItem> { At(table, 2, 0), At(table, 2, 1), At(table, 3, 0) }));
            Assert.False(table.CanBeMerged(new List<ReportItem> { At(table, 0, 2), At(table, 1, 2) }));
            Assert.False(table.CanBeMerged(new List<ReportItem>()));
        }

        [Fact]
        public void GroupRowsNeedTheirOwnMethodsAndAnExistingGroup()
        {
            var table = NewTable();
            // Group rows cannot be added through AddRow, and a footer needs a group that already
            // exists.
            Assert.Throws<ArgumentException>(() => table.AddRow(RowType.GroupHeader, 1, Cm(1)));
            Assert.Throws<InvalidOperationException>(() => table.AddGroupFooterRow("Missing", Cm(1)));
            // The new group's header takes index 1, ahead of G's header, and that row carries the
            // group name.
            Assert.Equal(1, table.AddGroupWithHeaderRow("A", Cm(1), null, null, null));
            Assert.Equal("A", table.RowsDefinition.Items[1].GroupName);
            Assert.NotNull(table.GetGroup("A"));
        }

        [Fact]
        public void ReportSectionsAndGroupsAreAddedAndRemoved()
        {
            var report = new Report();
            // The fourth argument sets where the section goes: the report header is put at 0 ahead
            // of the detail and the footer at 2 after it.
            report.AddSection(typeof(DetailSection), Cm(2), Cm(15), 0, null);
            report.AddSection(typeof(ReportHeaderSection), Cm(1), Cm(15), 0, null);
            report.AddSection(typeof(ReportFooterSection), Cm(1), Cm(15), 2, null);
            Assert.True(report.HasReportHeader());
            Assert.True(report.HasReportFooter());
            // Adding a detail section is enough for the report to expose a group named
            // DetailGroup.
            Assert.Equal("DetailGroup", report.GetGroup("DetailGroup").Name);

            // Inserting the group header at 1 and its footer at 3 gives ReportHeader, GroupHeader,
            // Detail, GroupFooter, ReportFooter.
            report.AddSection(typeof(GroupHeaderSection), Cm(1), Cm(15), 1, "Country",
                new[] { new GroupExpression { Expression = "=Fields.Country" } }, null, null);
            report.AddSection(typeof(GroupFooterSection), Cm(1), Cm(15), 3, "Country");
            Assert.True(report.HasAnyGroup());
            Assert.Equal("=Fields.Country", report.GetGroup("Country").GroupExpressions.Single().Expression);
            // Country becomes the only top-level group, with the detail group as its only child.
            Assert.Same(report.GetGroup("DetailGroup"), report.Groups.Single().Children.Single());
            Assert.Same(report, report.Sections[0].Parent);

            // Removing just the group header is expected to remove the group and its footer too.
            report.RemoveSection(report.Sections.OfType<GroupHeaderSection>().Single());
            Assert.False(report.HasAnyGroup());
            Assert.False(report.HasAnyGroupFooter());
            Assert.Null(report.GetGroup("Country"));
            report.RemoveSection(report.Sections.OfType<ReportHeaderSection>().Single());
            report.RemoveSection(report.Sections.OfType<ReportFooterSection>().Single());
            Assert.False(report.HasReportHeader());
            Assert.False(report.HasReportFooter());
            Assert.IsType<DetailSection>(report.Sections.Single());
        }

        private static Report NewReport()
        {
            // The report's data source name matches the ObjectDataSource added below.
            var report = new Report { Name = "Sales", DataSourceName = "Orders" };
            var orders = new ObjectDataSource { Name = "Orders", InvocationType = "Shop.Orders", InvocationMethod = "Load" };
            orders.Fields.Add(new Field { Name = "Amount", FieldTypeString = "System.Double" });
            // This parameter's value refers to the report parameter Country, a dependency the
            // parameter ordering fact relies on.
            orders.Parameters.Add(new DataSourceParameter { Name = "country", Type = "System.String", Value = "=Parameters.Country" });
            report.DataSources.Add(orders);
            report.DataSources.Add(new SqlDataSource { Name = "Countries", ConnectionName = "Main", ConnectionLocation = ConnectionLocation.Server });
            report.Parameters.Add(new Parameter { Name = "Country", DisplayName = "Country", DataType = typeof(string) });
            report.Filters.Add(new Filter { FilterExpression = "=Fields.Amount > 0" });
            report.SortExpressions.Add(new SortExpression { Expression = "=Fields.Amount", IsDescending = true });
            report.PageSettings.Landscape = true;
            report.PageSettings.PaperSize = new PaperSize { Name = "A4", Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin.Left = Cm(2);
            report.EmbeddedImages.Add(new EmbeddedImage { Name = "logo", ImageData = new byte[] { 1, 2, 3 } });

            // The page header goes to index 0 and the detail to 1, the indexes later code reads
            // through Sections.
            report.AddSection(typeof(PageHeaderSection), Cm(2), Cm(25), 0, null);
            report.AddSection(typeof(DetailSection), Cm(10), Cm(25), 1, null);
            report.Sections[0].Children.Add(new Label
            {
                Name = "Title", Text = "Sales", Foreground = new Color("Red"), FontWeight = FontWeight.Bold,
                FontSize = new Measure(14, Unit.Points), Padding = new Thickness(2d), Width = Cm(10), Height = Cm(1)
            });

            var detail = report.Sections[1];
            var table = NewTable();
            table.Name = "Orders";
            table.DataSourceName = "Orders";
            // Cell (2,0) spans two columns and the covered cell (2,1) is removed, leaving 11 cells
            // for the round-trip fact to check.
            table.GetCell(2, 0).SetColumnSpan(2);
            table.Cells.Remove(table.GetCell(2, 1));
            detail.Children.Add(table);
            detail.Children.Add(new Image { Name = "Logo", ImageName = "logo", Sizing = ImageSizing.Fit });
            detail.Children.Add(new HorizontalLine { Name = "Rule", LineStyle = LineStyle.Dash, LineColor = new Color("Blue") });
            var chart = new Chart { Name = "Trend", DataSourceName = "Orders" };
            chart.Axes.Add(new CategoryXAxis { Label = "Month" });
            chart.Axes.Add(new NumericYAxis { IsLogarithmic = true, Label = "Amount" });
            chart.ChartSeries.Add(new ColumnSeries { ValueMemberPath = "Amount" });
            chart.ChartSeries.Add(new LineSeries { ValueMemberPath = "Amount" });
            detail.Children.Add(chart);
            return report;
        }

        [Fact]
        public void ReportSavedWithDataXmlWriterLoadsBackTheSameModel()
        {
            var report = NewReport();
            ((Label)report.Sections[0].Children[0]).FontSize = new Measure(720, Unit.Twips);
            string xml = DataXmlWriter.SaveToString(report);
            Report back = DataXmlReader.Load<Report>(new StringReader(xml));

            // Saving the reloaded model must give the identical string; the asserts after it check
            // specific parts that the string comparison alone would not name.
            Assert.Equal(xml, DataXmlWriter.SaveToString(back));
            var table = back.Sections[1].Children.OfType<Table>().Single();
            // The reader must reattach each child to its parent, not just restore its values.
            Assert.Same(back.Sections[1], table.Parent);
            Assert.Equal(2, table.GetCell(2, 0).GetColumnSpan());
            Assert.Equal(11, table.Cells.Count);
            Assert.Equal(RowType.GroupFooter, table.RowsDefinition.Items[3].Type);
            Assert.Equal(new Color("Red"), ((Label)back.Sections[0].Children[0]).Foreground);
            Assert.Equal(new Measure(720, Unit.Twips), ((Label)back.Sections[0].Children[0]).FontSize);
            Assert.True(back.PageSettings.Landscape);
            Assert.Equal(new byte[] { 1, 2, 3 }, back.EmbeddedImages[0].ImageData);
            Assert.IsType<SqlDataSource>(back.DataSources[1]);
            Assert.True(back.DataSources[0].Unchanged(report.DataSources[0]));
            Assert.True(back.Parameters[0].Unchanged(report.Parameters[0]));
            Assert.IsType<NumericYAxis>(back.Sections[1].Children.OfType<Chart>().Single().Axes[1]);
        }

        [Fact]
        public void SelectedParameterValuesAreConvertedOrRefused()
        {
            var parameters = new[]
            {
                new Parameter { Name = "Count", DataType = typeof(int) },
                new Parameter { Name = "When", DataType = typeof(DateTime), Nullable = true },
            };
            // The lowercase key "count" is accepted, so names match without regard to case; When
            // is nullable, so a null value passes.
            Parameter.ValidateParametersSelectedValues(new Dictionary<string, string> { { "count", "42" }, { "When", null } }, parameters);

            object value;
            // The converted value comes back as a boxed int, not the string.
            Assert.True(Parameter.ValidateSelectedValue(typeof(int), "42", out value));
            Assert.Equal(42, value);
            Assert.False(Parameter.ValidateSelectedValue(typeof(bool), "maybe", out value));

            // A value that cannot be converted raises the engine exception with the message of a
            // ParameterValueEngineError for that name.
            var bad = Assert.Throws<InternalEngineException>(() => Parameter.ValidateParametersSelectedValues(
                new Dictionary<string, string> { { "Count", "many" } }, parameters));
            Assert.Equal(new ParameterValueEngineError("Count", ErrorSeverity.Error).Message, bad.Message);
            // Null is refused for Count because it is not nullable.
            Assert.Throws<InternalEngineException>(() => Parameter.ValidateParametersSelectedValues(
                new Dictionary<string, string> { { "Count", null } }, parameters));
            // A name with no matching parameter is refused with its own message.
            var unknown = Assert.Throws<InternalEngineException>(() => Parameter.ValidateParametersSelectedValues(
                new Dictionary<string, string> { { "Other", "1" } }, parameters));
            Assert.Equal(Synetors.Reports.SR.ParameterNamedDoesNotExistErrorMsg("Other"), unknown.Message);
        }

        [Fact]
        public void ParametersComeAfterTheParametersTheirDataSourcesUse()
        {
            var report = NewReport();
            var city = new Parameter { Name = "City", DataType = typeof(string) };
            // City draws its valid values from Orders, whose parameter reads Parameters.Country,
            // so City must come after Country.
            city.ValidValues = new ValidParameterValues { DataSourceReference = new ParameterDataSourceReference { DataSourceName = "Orders" } };
            report.Parameters.Insert(0, city);
            report.Parameters.Add(new Parameter { Name = "Area", DataType = typeof(string) });
            // The parse context is built from the report so the comparer can resolve the data
            // source expressions.
            var context = new EvaluationContextFactory().GetParseContext(report, new ReflectionTypeFactory(), false);

            var ordered = report.Parameters.OrderBy(p => p, new ParameterComparer(report.DataSources, context));
            Assert.Equal(new[] { "Area", "Country", "City" }, ordered.Select(p => p.Name));
        }

        [Fact]
        public void PageSettingsFollowOrientationAndPaperSizesMatchWithinTolerance()
        {
            var settings = new PageSettings
            {
                PaperSize = new PaperSize { Width = new Measure(8.27, Unit.Inches), Height = new Measure(11.69, Unit.Inches) }
            };
            // Portrait orientation returns the paper width as given.
            Assert.Equal(8.27, settings.OrientedWidth.Value);
            // Landscape swaps the oriented width and height.
            settings.Landscape = true;
            Assert.Equal(11.69, settings.OrientedWidth.Value);
            Assert.Equal(8.27, settings.OrientedHeight.Value);

            var a4 = new PaperSize { Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            // A4 given in inches matches A4 given in millimetres within the tolerance.
            Assert.True(settings.PaperSize.EqualsTolerance(a4));
            // 1.9 mm off each side is still a match, while 2.5 mm off the width is not.
            Assert.True(a4.EqualsTolerance(new PaperSize { Width = new Measure(211.9, Unit.Millimeters), Height = new Measure(295.1, Unit.Millimeters) }));
            Assert.False(a4.EqualsTolerance(new PaperSize { Width = new Measure(212.5, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) }));
            Assert.False(a4.EqualsTolerance(new PaperSize { Width = new Measure(8.5, Unit.Inches), Height = new Measure(11, Unit.Inches) }));
            var small = new PaperSize { Width = new Measure(100, Unit.Millimeters), Height = new Measure(148, Unit.Millimeters) };
            // A 1.8 mm difference fails on a 100 mm sheet although 1.9 mm passes on A4, so the
            // allowed difference is not a fixed millimetre amount.
            Assert.False(small.EqualsTolerance(new PaperSize { Width = new Measure(101.8, Unit.Millimeters), Height = new Measure(148, Unit.Millimeters) }));
            Assert.False(a4.EqualsTolerance(null));
        }

        [Fact]
        public void EmbeddedFontKeepsOneFileForEachStyleAndWeight()
        {
            var font = new EmbeddedFont { Name = "DejaVu" };
            // Data is stored per style and weight pair; a pair never added returns null.
            font.AddFontData(FontStyle.Normal, FontWeight.Normal, new byte[] { 1 });
            font.AddFontData(FontStyle.Normal, FontWeight.Bold, new byte[] { 2 });
            font.AddFontData(FontStyle.Italic, FontWeight.Bold, new byte[] { 4 });
            Assert.Equal(new byte[] { 2 }, font.GetFontData(FontStyle.Normal, FontWeight.Bold));
            Assert.Equal(new byte[] { 4 }, font.GetFontData(FontStyle.Italic, FontWeight.Bold));
            Assert.Null(font.GetFontData(FontStyle.Italic, FontWeight.Normal));

            // The font data for each pair must survive a save and load through the XML writer and
            // reader.
            var back = DataXmlReader.LoadFromString<EmbeddedFont>(DataXmlWriter.SaveToString(font));
            Assert.Equal("DejaVu", back.Name);
            Assert.Equal(new byte[] { 1 }, back.GetFontData(FontStyle.Normal, FontWeight.Normal));
            Assert.Equal(new byte[] { 4 }, back.GetFontData(FontStyle.Italic, FontWeight.Bold));
        }

        /// <summary>
        /// Records each callback as text so a fact can compare the full traversal order with one
        /// list.
        /// </summary>
        private class RecordingVisitor : ReportVisitorBase
        {
            public readonly List<string> Visits = new List<string>();

            public RecordingVisitor(Report report) : base(report) { }

            private void Add(string step, ReportItem item)
            {
                // Entries read as step, type name and, only for named items, a colon and the name,
                // so sections and table cells appear without a suffix.
                Visits.Add(step + " " + item.GetType().Name + (string.IsNullOrEmpty(item.Name) ? "" : ":" + item.Name));
            }

            /// <summary>
            /// Containers record both enter and leave; leaf items are recorded once as "visit" on
            /// enter.
            /// </summary>
            public override void VisitEnter(Report report) { Add("enter", report); }
            public override void VisitLeave(Report report) { Add("leave", report); }
            public override void VisitEnter(Section section) { Add("enter", section); }
            public override void VisitLeave(Section section) { Add("leave", section); }
            public override void VisitEnter(Tabular tabular) { Add("enter", tabular); }
            public override void VisitLeave(Tabular tabular) { Add("leave", tabular); }
            public override void VisitEnter(Label label) { Add("visit", label); }
            public override void VisitEnter(Image image) { Add("visit", image); }
            public override void VisitEnter(HorizontalLine horizontalLine) { Add("visit", horizontalLine); }
            public override void VisitEnter(Chart chart) { Add("visit", chart); }
        }

        [Fact]
        public void DefinitionWalkerVisitsSectionsTablesAndItemsInOrder()
        {
            var report = NewReport();
            var table = report.Sections[1].Children.OfType<Table>().Single();
            var visitor = new RecordingVisitor(report);
            // The parameterless VisitEnter starts the walk at the report passed to the
            // constructor.
            visitor.VisitEnter();

            var expected = new List<string> { "enter Report:Sales", "enter PageHeaderSection", "visit Label:Title", "leave PageHeaderSection",
                "enter DetailSection", "enter Table:Orders" };
            // One unnamed label visit per table cell, 11 in this fixture, comes between entering
            // and leaving the table.
            expected.AddRange(Enumerable.Repeat("visit Label", table.Cells.Count));
            expected.AddRange(new[] { "leave Table:Orders", "visit Image:Logo", "visit HorizontalLine:Rule", "visit Chart:Trend",
                "leave DetailSection", "leave Report:Sales" });
            // Sections are visited in index order and children in insertion order, so the table's
            // cells come before the image, line and chart added after it.
            Assert.Equal(expected, visitor.Visits);
        }
    }
}
