/*
 * Tests drive the report engine from end to end. Each one builds a report definition in code,
 * feeds it in-memory records through a local session, runs a ReportProcessor and checks the pages,
 * fragments, parameters or errors it gives back. Shared helpers do the setup: NewReport and
 * AddGroupedTable shape the definition, Data and NewProcessor bind the records, and Read turns the
 * processor's callback methods into plain return values. Texts and Records then flatten the
 * processed item tree into label texts to compare with expected lists. A few tests use engine
 * parts on their own: a cursor location's hash, the memory storage under concurrent saves, and a
 * data source accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Data;
using Xunit;
using Fragment = Synetors.Reports.Instance.Fragment;
using Page = Synetors.Reports.Instance.Page;

// The engine composes the data source providers through the global composition host, which
// other tests replace for a while: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Synetors.Tests.Engine
{
    /// <summary>
    /// Each test makes its own report and processor from the static helpers below, which keep no
    /// state between calls.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// One record type feeds both the Items and the Sales data sources; its properties are what
        /// the bindings Fields.Name, Fields.Category and Fields.Amount read.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public string Category { get; set; }
            public int Amount { get; set; }
        }

        /// <summary>
        /// Shorthand for a measure in centimetres, the unit all layout in these tests is given in.
        /// </summary>
        private static Measure Cm(double value)
        {
            return new Measure(value, Unit.Centimeters);
        }

        /// <summary>
        /// The label has no fixed text; its Text is set from the expression at processing time. As
        /// the tests show, a leading "=" marks an expression. The default height of 0.6 cm equals
        /// the detail section's height, so each record takes one row.
        /// </summary>
        private static Label Bound(string expression, double width = 5)
        {
            var label = new Label { Width = Cm(width), Height = Cm(0.6) };
            label.Bindings.Add(new Binding { Target = "Text", Source = expression });
            return label;
        }

        /// <summary>
        /// Records are numbered from 1, so Items(3) gives Item 1 (Odd, 1), Item 2 (Even, 2) and
        /// Item 3 (Odd, 3). A count of 0 gives an empty list.
        /// </summary>
        private static List<Item> Items(int count)
        {
            return Enumerable.Range(1, count).Select(i => new Item { Name = "Item " + i, Category = i % 2 == 0 ? "Even" : "Odd", Amount = i }).ToList();
        }

        /// <summary>
        /// A4 report over the data source Items: a report header, a page header with the page
        /// numbers, a detail label per record and a page footer.
        /// </summary>
        private static Report NewReport()
        {
            // The report's own DataSourceName makes the detail section repeat once per record of
            // Items.
            var report = new Report { Name = "Items", DataSourceName = "Items" };
            // A4 with 1 cm margins leaves a printable area of 19 by 27.7 cm, which sets how many
            // 0.6 cm detail rows fit on a page.
            report.PageSettings.PaperSize = new PaperSize { Name = "A4", Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin = new Margin { Left = Cm(1), Top = Cm(1), Right = Cm(1), Bottom = Cm(1) };
            report.DesignTimeSettings.DesignSurfaceWidth = Cm(21);
            report.DataSources.Add(new ObjectDataSource { Name = "Items" });
            // The measures are the section's height and width. The index puts the sections in
            // order: report header, page header, detail, page footer. The last argument is a group
            // name, which only group sections use.
            report.AddSection(typeof(ReportHeaderSection), Cm(1), Cm(15), 0, null);
            report.AddSection(typeof(PageHeaderSection), Cm(1), Cm(15), 1, null);
            report.AddSection(typeof(DetailSection), Cm(0.6), Cm(15), 2, null);
            report.AddSection(typeof(PageFooterSection), Cm(1), Cm(15), 3, null);
            // This fixed label is the first text the tests expect on page 1 and in the first
            // fragment.
            report.Sections.OfType<ReportHeaderSection>().Single().Children.Add(new Label { Text = "All items", Width = Cm(5), Height = Cm(0.6) });
            // The page numbers are evaluated per page, so this text changes when the page count
            // changes, as the repagination test checks.
            report.Sections.OfType<PageHeaderSection>().Single().Children.Add(Bound("=\"Page \" + Global.CurrentPage + \" of \" + Global.TotalPages"));
            // Records later picks out these detail texts by their "Item " prefix.
            report.Sections.OfType<DetailSection>().Single().Children.Add(Bound("=Fields.Name"));
            return report;
        }

        /// <summary>
        /// Adds a report footer holding a table over the data source Sales, grouped on Category,
        /// with the group's name in its header row, each amount in the detail row and the sum of
        /// the group's amounts in its footer row.
        /// </summary>
        private static void AddGroupedTable(Report report)
        {
            // Data always fills Sales with Items(6), unless a test passes its own Sales records.
            report.DataSources.Add(new ObjectDataSource { Name = "Sales" });
            // Passing the current section count as the index puts the report footer after the page
            // footer.
            report.AddSection(typeof(ReportFooterSection), Cm(2), Cm(15), report.Sections.Count, null);
            var table = new Table { Width = Cm(4), Height = Cm(2), DataSourceName = "Sales" };
            table.AddColumn(0, Cm(4));
            table.AddRow(RowType.Detail, 0, Cm(0.6));
            // Group rows are added around the detail row, so a group's rows run header, details,
            // footer.
            table.AddGroupWithHeaderRow("Category", Cm(0.6), new[] { new GroupExpression { Expression = "=Fields.Category" } }, null, null);
            table.AddGroupFooterRow("Category", Cm(0.6));
            // Every row has one cell in column 0. The header cell shows the category, the footer
            // cell the group's sum and each detail cell an amount. With Items(6), the tests expect
            // Odd, 1, 3, 5, 9 and then Even, 2, 4, 6, 12: Odd comes first, which is the order in
            // which the categories first appear.
            foreach (var row in table.RowsDefinition.Items)
            {
                var cell = table.GetCell(row.RowNumber, 0);
                string source = row.Type == RowType.GroupHeader ? "=Fields.Category" : row.Type == RowType.GroupFooter ? "=Sum(Fields.Amount)" : "=Fields.Amount";
                cell.Bindings.Add(new Binding { Target = "Text", Source = source });
            }
            report.Sections.OfType<ReportFooterSection>().Single().Children.Add(table);
        }

        /// <summary>
        /// Only the Items count varies. Sales always holds six records, so the grouped table's
        /// expected texts stay fixed.
        /// </summary>
        private static IExternalDataSource[] Data(int count)
        {
            return new IExternalDataSource[] { new EnumerableExternalDataSource("Items", Items(count)), new EnumerableExternalDataSource("Sales", Items(6)) };
        }

        /// <summary>
        /// The test assembly is passed as the report's assembly. When data is null, as in the
        /// provider test, records must come from the report's own data sources.
        /// </summary>
        private static ReportProcessor NewProcessor(Report report, IEnumerable<IExternalDataSource> data)
        {
            return new ReportProcessor(ReportInstanceSessionManager.CreateNewLocalSession(report, typeof(EngineTests).Assembly, data));
        }

        /// <summary>
        /// Width and height are always the portrait A4 values in pixels; only IsLandscape changes.
        /// The landscape test still expects its pages to come out wider than tall.
        /// </summary>
        private static PageSettingsData PageData(Report report, bool landscape = false)
        {
            var settings = report.PageSettings;
            return new PageSettingsData
            {
                Width = settings.PaperSize.Width.InPixels, Height = settings.PaperSize.Height.InPixels,
                LeftMargin = settings.Margin.Left.InPixels, TopMargin = settings.Margin.Top.InPixels,
                RightMargin = settings.Margin.Right.InPixels, BottomMargin = settings.Margin.Bottom.InPixels,
                IsLandscape = landscape
            };
        }

        /// <summary>
        /// The processor gives results through an action's Result or AsyncError callback. Read
        /// captures whichever one runs and rethrows the error, so a failed call fails the test. If
        /// neither callback runs before call returns, Read gives default(T).
        /// </summary>
        private static T Read<T>(Action<IAsyncReportProcessorAction<T>> call)
        {
            T result = default(T);
            Exception error = null;
            call(new AsyncReportProcessorAction<T> { Result = r => result = r, AsyncError = e => error = e });
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        /// <summary>
        /// The texts of the labels under an item, in the order the item holds them.
        /// </summary>
        private static IEnumerable<string> Texts(Synetors.Reports.Instance.ReportItem item)
        {
            // Labels are leaves. A label's text may be null, as in the last test, and it is
            // returned as it is.
            var label = item as Synetors.Reports.Instance.Label;
            if (label != null)
            {
                return new[] { label.Text };
            }
            // Containers are walked in the order they hold their children: a page's sections, a
            // fragment's or section's items, a table's records and a record's field items. Any
            // other item type, such as a chart, adds no text.
            IEnumerable<Synetors.Reports.Instance.ReportItem> children =
                item is Page ? ((Page)item).Sections :
                item is Fragment ? ((Fragment)item).Items :
                item is Synetors.Reports.Instance.Section ? ((Synetors.Reports.Instance.Section)item).Items :
                item is Synetors.Reports.Instance.Table ? ((Synetors.Reports.Instance.Table)item).Records :
                item is Synetors.Reports.Instance.TableRecord ? ((Synetors.Reports.Instance.TableRecord)item).Fields.Select(f => f.Item) :
                Enumerable.Empty<Synetors.Reports.Instance.ReportItem>();
            // SelectMany keeps depth-first order, so texts come out in reading order, page header
            // first.
            return children.SelectMany(Texts);
        }

        private static List<string> Records(IEnumerable<Synetors.Reports.Instance.ReportItem> items)
        {
            // Only the detail labels' texts begin with "Item ", so header, page number and table
            // texts are dropped.
            return items.SelectMany(Texts).Where(t => t.StartsWith("Item ")).ToList();
        }

        /// <summary>
        /// The expected detail texts, in the order the records are given.
        /// </summary>
        private static IEnumerable<string> ItemNames(int count)
        {
            return Items(count).Select(i => i.Name);
        }

        [Fact]
        public void ProcessReportRaisesItsEventsAndPagesHoldTheRecordsInOrderWithPageNumbers()
        {
            var report = NewReport();
            AddGroupedTable(report);
            // Rows need 60 cm for 100 records. A page has 27.7 cm, less the 1 cm page header and 1
            // cm page footer, which leaves 25.7 cm, or about 42 rows. So the report needs at least
            // three pages, which the assert on the count below relies on.
            var processor = NewProcessor(report, Data(100));
            var events = new List<string>();
            var done = new ManualResetEvent(false);
            processor.ProcessReportStarted += (s, e) => events.Add("started");
            processor.PageAvailable += (s, e) => events.Add("page " + e.PageNumber);
            // Only completion sets the event, so the wait below ends as soon as processing
            // finishes.
            processor.ProcessReportCompleted += (s, e) => { events.Add("completed"); done.Set(); };

            Exception error = null;
            // An error also sets the event, so a failing run fails the Assert.Null below and
            // doesn't time out. The page count given to Result is ignored and read again through
            // PageCount.
            processor.ProcessReport(new Dictionary<string, string>(), PageData(report), new AsyncReportProcessorAction<int> { Result = n => { }, AsyncError = e => { error = e; done.Set(); } });
            // The wait has a 60 second limit, so a run that never completes fails rather than
            // hangs.
            Assert.True(done.WaitOne(60000));
            Assert.Null(error);
            Assert.True(processor.HasEndedProcessing());

            int count = Read<int>(processor.PageCount);
            Assert.True(count >= 3);
            // The events must be exactly one start, one page event for each page in ascending
            // order, then one completion.
            Assert.Equal(new[] { "started" }.Concat(Enumerable.Range(1, count).Select(n => "page " + n)).Concat(new[] { "completed" }), events);
            var pages = Enumerable.Range(1, count).Select(n => Read<Page>(cb => processor.GetPage(n, cb))).ToList();
            // All 100 names must appear across the pages in order, none lost or repeated at a page
            // break.
            Assert.Equal(ItemNames(100), Records(pages));
            // Page 1 must begin with the report header's text, while page 2 begins with its page
            // header.
            Assert.Equal("All items", Texts(pages[0]).First());
            Assert.Equal("Page 2 of " + count, Texts(pages[1]).First());
            // The grouped table sits in the report footer on the last page. Skipping up to "Odd"
            // leaves only the table's texts: each group's amounts followed by their sum, 1+3+5=9
            // and 2+4+6=12.
            var table = Texts(pages.Last()).SkipWhile(t => t != "Odd").ToList();
            Assert.Equal(new[] { "Odd", "1", "3", "5", "9", "Even", "2", "4", "6", "12" }, table);

            // The range "2-3" includes both ends, and its pages must hold the same texts as pages
            // 2 and 3 fetched one by one.
            var range = Read<IEnumerable<Page>>(cb => processor.GetPageRange("2-3", cb)).ToList();
            Assert.Equal(new[] { 2, 3 }, range.Select(p => p.PageNumber));
            Assert.Equal(Texts(pages[1]).Concat(Texts(pages[2])), range.SelectMany(Texts));
        }

        [Fact]
        public void ATableLongerThanAPageGoesOnOnTheNextPages()
        {
            var report = NewReport();
            AddGroupedTable(report);
            // Only three Items records but 100 Sales records. Each group then has 50 detail rows,
            // so the table runs over more than one page.
            var processor = NewProcessor(report, new IExternalDataSource[] { new EnumerableExternalDataSource("Items", Items(3)), new EnumerableExternalDataSource("Sales", Items(100)) });
            // The two-argument ProcessReport is used. The tests read results right after it
            // returns, so they expect the processing to have finished by then.
            processor.ProcessReport(null, PageData(report));

            int count = Read<int>(processor.PageCount);
            Assert.True(count >= 3);
            // The texts of all pages are joined and skipped up to the table's first header. The
            // page header texts that the table's page breaks insert are then dropped.
            var table = Enumerable.Range(1, count).SelectMany(n => Texts(Read<Page>(cb => processor.GetPage(n, cb)))).SkipWhile(t => t != "Odd").Where(t => !t.StartsWith("Page ")).ToList();
            // For r=1 this gives 1, 3, ..., 99, with a sum of 2500. For r=0 it gives 2, 4, ...,
            // 100, with a sum of 2550.
            Func<int, IEnumerable<string>> group = r => Enumerable.Range(1, 100).Where(i => i % 2 == r).Select(i => i.ToString());
            Assert.Equal(new[] { "Odd" }.Concat(group(1)).Concat(new[] { "2500", "Even" }).Concat(group(0)).Concat(new[] { "2550" }), table);
        }

        [Fact]
        public void GetFragmentsGivesTheUnpagedRecords()
        {
            var report = NewReport();
            // Twenty copies of an 18-character sentence make 379 characters in a 5 cm width, which
            // must wrap onto many lines. Left at 6 cm keeps it clear of the 5 cm wide "All items"
            // label.
            var note = new Label { Text = string.Join(" ", Enumerable.Repeat("A note that wraps.", 20)), CanGrow = true, Left = Cm(6), Width = Cm(5), Height = Cm(0.6) };
            report.Sections.OfType<ReportHeaderSection>().Single().Children.Add(note);
            var processor = NewProcessor(report, Data(100));
            processor.ProcessReport(null, PageData(report));

            // Fragments are the processed items before they are split into pages, so all 100
            // records must still come out in order.
            var fragments = Read<IEnumerable<Fragment>>(processor.GetFragments).ToList();
            Assert.NotEmpty(fragments);
            Assert.Equal("All items", Texts(fragments[0]).First());
            Assert.Equal(ItemNames(100), Records(fragments));
            // The growing label is measured to hold its wrapped text.
            var header = fragments[0].Items.OfType<Synetors.Reports.Instance.Section>().First();
            var grown = header.Items.OfType<Synetors.Reports.Instance.Label>().Single(l => l.Text == note.Text);
            // Anything over four design heights (0.6 cm each) shows the label has grown well
            // beyond its design size.
            Assert.True(grown.HeightInPx > 4 * note.Height.InPixels);
            // The header section must also have grown, so that it holds the bottom of the grown
            // label.
            Assert.True(header.HeightInPx >= grown.PositionYInPx + grown.HeightInPx);
        }

        [Fact]
        public void RepaginateOnLandscapePaperGivesTheNewPageSet()
        {
            var report = NewReport();
            var processor = NewProcessor(report, Data(100));
            processor.ProcessReport(null, PageData(report));
            int portrait = Read<int>(processor.PageCount);

            // On landscape paper the printable height drops to 19 cm, so fewer rows fit on each
            // page and there are more pages.
            processor.Repaginate(PageData(report, true), null);
            Assert.True(processor.HasEndedRepaginating());
            int landscape = Read<int>(processor.PageCount);
            Assert.True(landscape > portrait);
            var pages = Enumerable.Range(1, landscape).Select(n => Read<Page>(cb => processor.GetPage(n, cb))).ToList();
            Assert.Equal(ItemNames(100), Records(pages));
            // The page numbers are evaluated again for the new total.
            Assert.Equal("Page 2 of " + landscape, Texts(pages[1]).First());
            Assert.True(pages[0].WidthInPx > pages[0].HeightInPx);

            // Back to portrait: fewer pages, and none of the landscape pages beyond them is left.
            processor.Repaginate(PageData(report), null);
            // Going back to portrait must give exactly the first page count.
            Assert.Equal(portrait, Read<int>(processor.PageCount));
            // A page number past the new count gives a null page.
            Assert.Null(Read<Page>(cb => processor.GetPage(landscape, cb)));
        }

        [Fact]
        public void CancelWhileALongReportRunsStopsThePages()
        {
            var report = NewReport();
            // 5000 records need far more than two pages, so the run is still going when it is
            // cancelled.
            var processor = NewProcessor(report, Data(5000));
            var pages = new List<int>();
            var canceled = new ManualResetEvent(false);
            processor.PageAvailable += (s, e) =>
            {
                pages.Add(e.PageNumber);
                if (e.PageNumber == 2)
                {
                    // The cancel is called from inside the handler for page 2, so no later page
                    // may be raised.
                    processor.CancelProcessing(false, null);
                }
            };

            // The callback has the page count at once, and again from the processing thread when
            // it stops.
            processor.ProcessReport(null, PageData(report), new AsyncReportProcessorAction<int>
            {
                Result = n => { if (Thread.CurrentThread.Name == "ReportProcessorBackgroundThread") canceled.Set(); },
                AsyncError = e => canceled.Set()
            });
            Assert.True(canceled.WaitOne(60000), "no stop");

            // The pages must be exactly 1 and 2: none raised after the cancel.
            Assert.Equal(new[] { 1, 2 }, pages);
            Assert.True(Read<bool>(processor.HasEndedCancelProcessing), "not ended");
            bool answered = false;
            // After a cancel a page request gets no answer. Only Result is set, so answered stays
            // false unless a page is given.
            processor.GetPage(3, new AsyncReportProcessorAction<Page> { Result = p => answered = true });
            Assert.False(answered);
        }

        /// <summary>
        /// A row of the Shops and Shelves data sources. Code is read as the value and Title as the
        /// label, through ValueMember and LabelMember.
        /// </summary>
        public class Choice
        {
            public string Code { get; set; }
            public string Title { get; set; }
        }

        /// <summary>
        /// Each literal is added as a valid value, in the order given. With none, the list stays
        /// empty and the values can come from a data source instead.
        /// </summary>
        private static Synetors.Reports.Parameter NewParameter(string name, Type type, params ValidParameterValue[] literals)
        {
            var parameter = new Synetors.Reports.Parameter { Name = name, DisplayName = name, DataType = type, ValidValues = new ValidParameterValues() };
            foreach (var literal in literals)
            {
                parameter.ValidValues.ParameterValues.Add(literal);
            }
            return parameter;
        }

        private static Synetors.Reports.Parameter FromDataSource(string name, string dataSourceName)
        {
            var parameter = NewParameter(name, typeof(string));
            // Values are read from the named data source's records: Code as each value, Title as
            // its label.
            parameter.ValidValues.DataSourceReference = new ParameterDataSourceReference { DataSourceName = dataSourceName, ValueMember = "Code", LabelMember = "Title" };
            return parameter;
        }

        /// <summary>
        /// Parameters whose values come from literals (Color), an expression (Size), a data source
        /// (Shop) and a data source that takes the parameter Shop (Shelf).
        /// </summary>
        private static Report NewReportWithParameters()
        {
            var report = NewReport();
            report.Parameters.Add(NewParameter("Color", typeof(string), new ValidParameterValue { Value = new UntypedValue("r"), Label = "Red" }, new ValidParameterValue { Value = new UntypedValue("g"), Label = "Green" }));
            report.Parameters.Add(NewParameter("Size", typeof(int), new ValidParameterValue { Value = new UntypedValue("=1+1"), Label = "=\"Two\"" }));
            report.Parameters.Add(FromDataSource("Shop", "Shops"));
            report.Parameters.Add(FromDataSource("Shelf", "Shelves"));
            report.DataSources.Add(new ObjectDataSource { Name = "Shops" });
            var shelves = new ObjectDataSource { Name = "Shelves" };
            // The Shelves source takes the Shop parameter's value, so Shelf's values can't be
            // computed until Shop has one.
            shelves.Parameters.Add(new DataSourceParameter { Name = "shop", Type = "System.String", Value = "=Parameters.Shop" });
            report.DataSources.Add(shelves);
            return report;
        }

        private static IExternalDataSource[] ParameterData()
        {
            // The Shelves records don't depend on the shop given, so any selected shop yields the
            // one shelf "A=Top".
            return Data(3).Concat(new IExternalDataSource[]
            {
                new EnumerableExternalDataSource("Shops", new[] { new Choice { Code = "1", Title = "North" }, new Choice { Code = "2", Title = "South" } }),
                new EnumerableExternalDataSource("Shelves", new[] { new Choice { Code = "A", Title = "Top" } })
            }).ToArray();
        }

        private static string Values(Synetors.Reports.Engine.Parameter parameter)
        {
            // Each available value is shown as "value=label", joined by commas. Null stays null,
            // so "no values" can be told apart from an empty list, which gives "".
            return parameter.AvailableValues == null ? null : string.Join(",", parameter.AvailableValues.Select(v => v.Value + "=" + v.Label));
        }

        [Fact]
        public void ParameterValuesComeFromLiteralsExpressionsAndDataSourcesAndAChildWaitsForItsParent()
        {
            var report = NewReportWithParameters();
            // A new processor is made for each request, so the second request has nothing left
            // over from the first.
            var parameters = Read<IEnumerable<Synetors.Reports.Engine.Parameter>>(cb => NewProcessor(report, ParameterData()).GetParametersValues(null, cb)).ToDictionary(p => p.Name);
            Assert.Equal("r=Red,g=Green", Values(parameters["Color"]));
            // Both the value "=1+1" and the label "=\"Two\"" are evaluated, which gives 2 and Two.
            Assert.Equal("2=Two", Values(parameters["Size"]));
            Assert.Equal("1=North,2=South", Values(parameters["Shop"]));
            // With Shop unselected, its child Shelf is disabled and has no values at all, not an
            // empty list.
            Assert.True(parameters["Shelf"].Disabled);
            Assert.Null(parameters["Shelf"].AvailableValues);

            var selected = new Dictionary<string, string> { { "Shop", "2" } };
            parameters = Read<IEnumerable<Synetors.Reports.Engine.Parameter>>(cb => NewProcessor(report, ParameterData()).GetParametersValues(selected, cb)).ToDictionary(p => p.Name);
            Assert.False(parameters["Shelf"].Disabled);
            Assert.Equal("A=Top", Values(parameters["Shelf"]));
        }

        [Fact]
        public void ASelectedValueThatDoesNotConvertToItsParameterTypeIsRefused()
        {
            var report = NewReportWithParameters();
            var processor = NewProcessor(report, ParameterData());
            // "big" can't be converted to Size's int type. The refusal comes from ProcessReport
            // itself, with the message built for that parameter.
            var error = Assert.Throws<InternalEngineException>(() => processor.ProcessReport(new Dictionary<string, string> { { "Size", "big" } }, PageData(report)));
            Assert.Equal(Synetors.Reports.SR.ParameterValueErrorMsg("Size"), error.Message);

            // Asking for the parameters' values with it is refused the same way.
            error = Assert.Throws<InternalEngineException>(() => Read<IEnumerable<Synetors.Reports.Engine.Parameter>>(cb => NewProcessor(report, ParameterData()).GetParametersValues(new Dictionary<string, string> { { "Size", "big" } }, cb)));
            Assert.Equal(Synetors.Reports.SR.ParameterValueErrorMsg("Size"), error.Message);
        }

        [Fact]
        public void ADefinitionWithABadExpressionOrAMissingDataSourceIsRefusedWithItsEngineErrors()
        {
            var report = NewReport();
            // Each expression below ends in an operator with no operand, so none of them parses.
            report.Sections.OfType<DetailSection>().Single().Children.Add(Bound("=Fields.Name +"));
            // No data source named Nowhere is defined, so this table's reference is invalid.
            var table = new Table { Width = Cm(4), Height = Cm(1), DataSourceName = "Nowhere" };
            table.AddColumn(0, Cm(4));
            table.AddRow(RowType.Detail, 0, Cm(0.6));
            report.Sections.OfType<ReportHeaderSection>().Single().Children.Add(table);
            report.Filters.Add(new Filter { FilterExpression = "=Fields.Amount >=" });
            report.SortExpressions.Add(new SortExpression { Expression = "=Fields.Amount -" });
            AddGroupedTable(report);
            var sales = report.Sections.OfType<ReportFooterSection>().Single().Children.OfType<Table>().Single();
            sales.Filters.Add(new Filter { FilterExpression = "=Fields.Amount <" });
            sales.SortExpressions.Add(new SortExpression { Expression = "=Fields.Amount *" });
            var processor = NewProcessor(report, Data(3));
            bool started = false;
            processor.ProcessReportStarted += (s, e) => started = true;

            // The start event is raised before the definition is refused, and no pages are made.
            var error = Assert.Throws<ValidationException>(() => processor.ProcessReport(null, PageData(report)));
            Assert.True(started);
            // All the problems come back together as the children of one top error, not just the
            // first one found.
            var errors = error.Errors.Single().ChildErrors;
            // A binding, the report's filter and sort, and the table's filter and sort.
            foreach (var expression in new[] { "=Fields.Name +", "=Fields.Amount >=", "=Fields.Amount -", "=Fields.Amount <", "=Fields.Amount *" })
            {
                Assert.Contains(errors, e => e is ParseExpressionEngineError && ((ParseExpressionEngineError)e).Expression == expression);
            }
            Assert.Contains(errors, e => e is InvalidDataSourceReferenceEngineError && ((InvalidDataSourceReferenceEngineError)e).DataSourceName == "Nowhere");
            // A refused definition leaves a page count of 0.
            Assert.Equal(0, Read<int>(processor.PageCount));
        }

        public class Warehouse
        {
            /// <summary>
            /// The data source calls this method by name. Its count argument comes from the data
            /// source parameter.
            /// </summary>
            public List<Item> Load(int count)
            {
                return Items(count);
            }
        }

        /// <summary>
        /// The anchored pattern matches only a report named exactly MefStock, so the provider feeds
        /// only the renamed report in the test below.
        /// </summary>
        [ReportDataSourceExport(ReportSearchPattern = "^MefStock$")]
        public class StockProvider : IReportDataSourceProvider, IDisposable
        {
            private bool _disposed;

            public object GetDataSource(string name, IDictionary<string, ParameterValue> reportParameters)
            {
                // Only Items is served, and only until the provider is disposed; any other name,
                // or a disposed provider, gives null.
                return name == "Items" && !_disposed ? Items(4) : null;
            }

            public void Dispose()
            {
                _disposed = true;
            }
        }

        [Fact]
        public void AnObjectDataSourceInTheReportAssemblyAndAComposedProviderFeedTheReport()
        {
            var report = NewReport();
            var items = (ObjectDataSource)report.DataSources.Single();
            // The type and method are named as text, the method with its parameter types, and
            // found in the test assembly.
            items.InvocationType = typeof(Warehouse).FullName + ", Synetors.Tests";
            items.InvocationMethod = typeof(Warehouse).FullName + "::Load(System.Int32)";
            // The expression gives the string "3", and the parameter's Int32 type turns it into
            // Load(3).
            items.Parameters.Add(new DataSourceParameter { Name = "count", Type = "System.Int32", Value = "=\"3\"" });
            // No external data is passed, so the records can only come from invoking
            // Warehouse.Load.
            var processor = NewProcessor(report, null);
            processor.ProcessReport(null, PageData(report));
            Assert.Equal(ItemNames(3), Records(new[] { Read<Page>(cb => processor.GetPage(1, cb)) }));

            // Each run has a provider of its own: the one that the last run freed is not asked.
            report.Name = "MefStock";
            // Two runs. If the second run asked the provider that the first run disposed, it would
            // get null, and page 1 would lack the four items.
            for (int run = 0; run < 2; run++)
            {
                processor = NewProcessor(report, null);
                processor.ProcessReport(null, PageData(report));
                Assert.Equal(ItemNames(4), Records(new[] { Read<Page>(cb => processor.GetPage(1, cb)) }));
            }
        }

        [Fact]
        public void AChartsDataSourceIsSerializedWithTheReportAndMergedBackIntoItsPage()
        {
            var series = ProcessedChartSeries("Amount");
            var records = series.DataSource.Cast<object>().ToList();
            // Read back from its serialized form, as records of a type made for the fields used.
            Assert.NotEqual(typeof(Item), records[0].GetType());
            // The values come back as boxed ints 1 to 6, the amounts of the six Sales records.
            Assert.Equal(new object[] { 1, 2, 3, 4, 5, 6 }, records.Select(r => r.GetType().GetProperty("Amount").GetValue(r, null)));
        }

        [Fact]
        public void AChartSeriesOverAMemberTheRecordsLackKeepsItsRecords()
        {
            var series = ProcessedChartSeries("Price");
            // Price isn't a property of Item, yet all six records must still be there.
            Assert.Equal(6, series.DataSource.Cast<object>().Count());
        }

        private static Synetors.Reports.Instance.ChartSeries ProcessedChartSeries(string valueMemberPath)
        {
            var report = NewReport();
            // ResultType names the record type that the Sales data source returns.
            report.DataSources.Add(new ObjectDataSource { Name = "Sales", ResultType = typeof(Item).AssemblyQualifiedName });
            var chart = new Chart { Width = Cm(8), Height = Cm(5), DataSourceName = "Sales" };
            chart.ChartSeries.Add(new ColumnSeries { DataSourceName = "Sales", ValueMemberPath = valueMemberPath });
            report.Sections.OfType<ReportHeaderSection>().Single().Children.Add(chart);
            var processor = NewProcessor(report, Data(3));
            processor.ProcessReport(null, PageData(report));

            var page = Read<Page>(cb => processor.GetPage(1, cb));
            // The chart must sit on page 1, inside the report header, with exactly one series.
            return page.Sections.SelectMany(s => s.Items).OfType<Synetors.Reports.Instance.Chart>().Single().ChartSeries.Single();
        }

        private class LargeHashGroup : Synetors.Reports.Engine.Data.Linq.GroupByDataContext
        {
            public override int GetHashCode()
            {
                // Every instance has the largest int hash, so the sum of two such hashes exceeds
                // the int range.
                return int.MaxValue;
            }
        }

        [Fact]
        public void ACursorLocationOfGroupsWithLargeHashCodesHasAHashCode()
        {
            // There is no assert. The test passes if GetHashCode returns without throwing.
            new DataCursorLocation(new IGroupItem[] { new LargeHashGroup(), new LargeHashGroup() }).GetHashCode();
        }

        [Fact]
        public void ThreadsSavingToTheSameNewModuleAndKeyAtOnceKeepEveryValue()
        {
            var storage = new MemoryReportStorage("session");
            // All four threads meet at the barrier in each round, so they write to the same module
            // that no one has used yet at the same moment.
            var barrier = new Barrier(4);
            Exception error = null;
            var threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                try
                {
                    for (int i = 0; i < 5000; i++)
                    {
                        barrier.SignalAndWait();
                        // Each thread uses its own key with the plain overload and a shared key
                        // with an index equal to its thread number. The values start at 1, so none
                        // equals default(int).
                        storage.Save("module " + i, "key " + t, 1 + t);
                        storage.Save("module " + i, "shared", t, 1 + t);
                        Assert.Equal(1 + t, storage.Restore<int>("module " + i, "key " + t));
                    }
                }
                catch (Exception e)
                {
                    error = e;
                    // A failed thread leaves the barrier, so the others don't wait for it forever.
                    barrier.RemoveParticipant();
                }
            })).ToList();
            threads.ForEach(thread => thread.Start());
            threads.ForEach(thread => thread.Join());
            Assert.Null(error);
            // Every value saved in every round must be there after all the threads end.
            for (int i = 0; i < 5000; i++)
            {
                Assert.Equal(new[] { 1, 2, 3, 4 }, Enumerable.Range(0, 4).Select(t => storage.Restore<int>("module " + i, "key " + t)));
                Assert.Equal(new[] { 1, 2, 3, 4 }, Enumerable.Range(0, 4).Select(t => storage.Restore<int>("module " + i, "shared", t)));
            }
        }

        /// <summary>
        /// Every lookup finds nothing: no data source, no names and no context.
        /// </summary>
        private class NoDataSources : IReportDataSourceManager
        {
            public IReportDataSource GetReportDataSource(string dataSourceName) { return null; }
            public IEnumerable<string> GetQueryParameterNames(string dataSourceName) { return null; }
            public IReportDataSource GetReportDataSource(DataSource reportDataSource) { return null; }
            public void RemoveReportDataSources() { }
            public Synetors.Reports.Expressions.IEvaluationContext ParametersParseEvaluationContext { get { return null; } }
        }

        [Fact]
        public void AScopeThatNamesNoDataSourceGivesNoValues()
        {
            var accessor = new Synetors.Reports.Expressions.ReportDataSourceAccessor(new NoDataSources());
            // An unknown scope must give an empty result, both by member name and by selector, not
            // null.
            Assert.Empty(accessor.GetValues("Amount", "Nowhere"));
            Assert.Empty(accessor.GetValues(r => r, "Nowhere"));
        }

        [Fact]
        public void TheReportsFilterSortAndGroupShapeItsRecords()
        {
            var report = NewReport();
            // Inserting the group header at index 2 moves the detail section to 3. The footer then
            // goes at 4, right after the detail.
            report.AddSection(typeof(GroupHeaderSection), Cm(0.6), Cm(15), 2, "Category",
                new[] { new GroupExpression { Expression = "=Fields.Category" } }, null, null);
            report.AddSection(typeof(GroupFooterSection), Cm(0.6), Cm(15), 4, "Category");
            report.Sections.OfType<GroupHeaderSection>().Single().Children.Add(Bound("=Fields.Category"));
            report.Sections.OfType<GroupFooterSection>().Single().Children.Add(Bound("=Sum(Fields.Amount)"));
            report.Filters.Add(new Filter { FilterExpression = "=Fields.Amount > 1" });
            report.SortExpressions.Add(new SortExpression { Expression = "=Fields.Amount", IsDescending = true });
            var processor = NewProcessor(report, Data(6));
            processor.ProcessReport(null, PageData(report));
            var page = Read<Page>(cb => processor.GetPage(1, cb));
            // The filter drops Item 1, and the descending sort gives 6, 5, 4, 3, 2. Item 6 comes
            // first, so Even does too: 6, 4, 2 sum to 12, and 5, 3 sum to 8.
            Assert.Equal(new[] { "All items", "Even", "Item 6", "Item 4", "Item 2", "12", "Odd", "Item 5", "Item 3", "8" }, Texts(page));
        }

        [Fact]
        public void HiddenItemsOneInsideAnotherFreeTheirSpaceOnce()
        {
            var report = NewReport();
            // Under "All items" (0 to 0.6 cm): hidden 1 to 3 cm with hidden 1.5 to 2 cm inside it,
            // then a shown label at 3.5 cm, which moves up to 1.1 cm.
            var header = report.Sections.OfType<ReportHeaderSection>().Single();
            header.Height = Cm(4);
            header.Children.Add(new Label { Text = "Hidden", Visible = false, Left = Cm(6), Top = Cm(1), Width = Cm(3), Height = Cm(2) });
            header.Children.Add(new Label { Text = "Inside", Visible = false, Left = Cm(6), Top = Cm(1.5), Width = Cm(3), Height = Cm(0.5) });
            header.Children.Add(new Label { Text = "Shown", Left = Cm(6), Top = Cm(3.5), Width = Cm(3), Height = Cm(0.5) });
            var processor = NewProcessor(report, Data(1));
            processor.ProcessReport(null, PageData(report));

            var shown = Read<Page>(cb => processor.GetPage(1, cb)).Sections.SelectMany(s => s.Items).OfType<Synetors.Reports.Instance.Label>().Single(l => l.Text == "Shown");
            // The move is 3.5 − 1.1 = 2.4 cm, the span from the bottom of "All items" at 0.6 cm to
            // the bottom of Hidden at 3 cm. The shown label keeps its 0.5 cm gap. If Inside's
            // space were taken again, the label would move further. Equality is checked to 3
            // decimal places.
            Assert.Equal(Cm(1.1).InPixels, shown.PositionYInPx, 3);
        }

        [Fact]
        public void ATableCellBoundToANullValueIsMeasuredWithoutText()
        {
            var report = NewReport();
            AddGroupedTable(report);
            var sales = Items(2);
            // Item 1's category becomes null, so the Sales records are (null, 1) and (Even, 2).
            sales[0].Category = null;
            var processor = NewProcessor(report, new IExternalDataSource[] { new EnumerableExternalDataSource("Items", Items(1)), new EnumerableExternalDataSource("Sales", sales) });
            processor.ProcessReport(null, PageData(report));
            // The group of the null category first, without a name.
            var texts = Read<IEnumerable<Fragment>>(processor.GetFragments).SelectMany(Texts).SkipWhile(t => t != "Item 1");
            // The null group's header text is null. Its detail and sum are both 1, followed by
            // Even, 2 and its sum of 2.
            Assert.Equal(new[] { "Item 1", null, "1", "1", "Even", "2", "2" }, texts);
        }
    }
}
