/*
 * Tests the report viewer's non-visual logic against a local engine built from an in-memory report
 * of 120 rows, with no server or UI involved. Asynchronous engine calls are turned into blocking
 * reads by Read, which waits on a ManualResetEvent that either the result or the error callback
 * sets. Process does the same for ProcessReportCompleted. Several tests also cover page-settings
 * conversion, error states, the settings objects and embedded fonts. One of those is fed a
 * TrueType collection that Collection builds from separate font files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Synetors.Controls.Reports;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Data;
using Xunit;
using Page = Synetors.Reports.Instance.Page;
using PageSettings = Synetors.Controls.Reports.PageSettings;
using PaperSize = Synetors.Controls.Reports.PaperSize;

namespace Synetors.Tests.Viewer
{
    /// <summary>
    /// The viewer's logic that runs without the presentation framework: local processing, page
    /// setup, error states, settings objects and the stand-alone exporter's checks.
    /// </summary>
    public class ViewerTests
    {
        /// <summary>
        /// Row type for the object data source; the detail label binds to Name.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
        }

        private static Measure Cm(double value)
        {
            return new Measure(value, Unit.Centimeters);
        }

        /// <summary>
        /// Builds an A4 report with 1 cm margins whose detail section holds one label bound to
        /// detailExpression. It has an int parameter Size whose only valid value has the expression
        /// =1+1 as its value, so the engine should report it as "2".
        /// </summary>
        private static Report NewReport(string detailExpression)
        {
            var report = new Report { Name = "Items", DataSourceName = "Items" };
            report.PageSettings.PaperSize = new Synetors.Reports.PaperSize { Name = "A4", Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin = new Margin { Left = Cm(1), Top = Cm(1), Right = Cm(1), Bottom = Cm(1) };
            report.DesignTimeSettings.DesignSurfaceWidth = Cm(21);
            report.DataSources.Add(new ObjectDataSource { Name = "Items" });
            report.AddSection(typeof(DetailSection), Cm(0.6), Cm(15), 0, null);
            var label = new Label { Width = Cm(5), Height = Cm(0.6) };
            label.Bindings.Add(new Binding { Target = "Text", Source = detailExpression });
            report.Sections.OfType<DetailSection>().Single().Children.Add(label);
            var size = new Synetors.Reports.Parameter { Name = "Size", DisplayName = "Size", DataType = typeof(int), ValidValues = new ValidParameterValues() };
            size.ValidValues.ParameterValues.Add(new ValidParameterValue { Value = new UntypedValue("=1+1"), Label = "=\"Two\"" });
            report.Parameters.Add(size);
            return report;
        }

        private static IReportProcessor LocalEngine(Report report)
        {
            // Each engine gets its own 120 rows, "Item 1" to "Item 120", registered under the same
            // "Items" name the report's data source uses.
            var data = new IExternalDataSource[] { new EnumerableExternalDataSource("Items", Enumerable.Range(1, 120).Select(i => new Item { Name = "Item " + i }).ToList()) };
            return new RenderingEngineFactory().CreateLocalEngine(new ModelReportSource(report), data, typeof(ViewerTests).Assembly);
        }

        private static PageSettingsData PageData(Report report)
        {
            // Builds portrait settings from the report's own paper size with 1 cm margins, then
            // converts them to the data object that ProcessReport and Repaginate take.
            return new PageSettings(new PaperSize(report.PageSettings.PaperSize.Width, report.PageSettings.PaperSize.Height), PageOrientation.Portrait,
                new MarginSettings { LeftMargin = Cm(1), TopMargin = Cm(1), RightMargin = Cm(1), BottomMargin = Cm(1) }).ToPageSettingsData();
        }

        /// <summary>
        /// Either callback sets the event, so exactly one of result or failure is filled. A call
        /// that answers neither within 30 seconds fails the test rather than hanging it.
        /// </summary>
        private static T Read<T>(Action<IAsyncReportProcessorAction<T>> call, out Exception error)
        {
            T result = default(T);
            Exception failure = null;
            var done = new ManualResetEvent(false);
            call(new AsyncReportProcessorAction<T> { Result = r => { result = r; done.Set(); }, AsyncError = e => { failure = e; done.Set(); } });
            Assert.True(done.WaitOne(30000));
            error = failure;
            return result;
        }

        /// <summary>
        /// For calls expected to succeed, this turns any reported error into a test failure.
        /// </summary>
        private static T Read<T>(Action<IAsyncReportProcessorAction<T>> call)
        {
            Exception error;
            var result = Read(call, out error);
            Assert.Null(error);
            return result;
        }

        private static ReportProcessorEventArgs Process(IReportProcessor engine, PageSettingsData pageData)
        {
            ReportProcessorEventArgs completed = null;
            var done = new ManualResetEvent(false);
            // Completion is read from the event rather than from the callback, whose Result
            // handler is left empty. The handler stays attached after the wait.
            engine.ProcessReportCompleted += (s, e) => { completed = e; done.Set(); };
            // The Size parameter is always passed as "2", the value its valid-value expression
            // produces.
            engine.ProcessReport(new Dictionary<string, string> { { "Size", "2" } }, pageData, new AsyncReportProcessorAction<int> { Result = n => { } });
            Assert.True(done.WaitOne(60000));
            return completed;
        }

        [Fact]
        public void TheLocalEngineGivesPagesTheirCountARangeAndTheParameterValues()
        {
            var report = NewReport("=Fields.Name");
            var engine = LocalEngine(report);
            Assert.IsType<ReportProcessorLocalAdapter>(engine);

            // A null first argument asks for the parameters without supplying any values.
            var parameters = Read<IEnumerable<Synetors.Reports.Engine.Parameter>>(cb => engine.GetParametersValues(null, cb)).ToList();
            Assert.Equal("Size", parameters.Single().Name);
            Assert.Equal(typeof(int), parameters.Single().ParameterType);
            Assert.Equal("2", parameters.Single().AvailableValues.Single().Value);

            // At about 46 label rows of 0.6 cm in the 27.7 cm of usable A4 height, the 120 rows
            // should need at least three pages.
            Assert.Null(Process(engine, PageData(report)).Error);
            Assert.True(engine.HasEndedProcessing());
            int count = Read<int>(engine.PageCount);
            Assert.True(count >= 3);
            Assert.Equal(2, Read<Page>(cb => engine.GetPage(2, cb)).PageNumber);
            // The range string "2-3" is inclusive at both ends, so it yields pages 2 and 3 in
            // order.
            Assert.Equal(new[] { 2, 3 }, Read<IEnumerable<Page>>(cb => engine.GetPageRange("2-3", cb)).Select(p => p.PageNumber));

            // Repaginated in landscape, fewer rows fit a page; the end is told by RepaginationCompleted.
            var repaginated = new ManualResetEvent(false);
            engine.RepaginationCompleted += (s, e) => repaginated.Set();
            // In landscape the usable height falls to 19 cm, about 31 rows per page, so the count
            // must grow past the portrait count.
            var landscape = PageData(report);
            landscape.IsLandscape = true;
            engine.Repaginate(landscape, new AsyncReportProcessorAction<int> { Result = n => { } });
            Assert.True(repaginated.WaitOne(60000));
            Assert.True(Read<int>(engine.PageCount) > count);
        }

        [Fact]
        public void TheLocalEngineWrapsAFailureIntoAnEngineExceptionWithTheEngineErrors()
        {
            // The trailing "+" leaves the expression incomplete, so processing fails with a parse
            // error. That error sits among the child errors of the engine's top-level errors, not
            // at the top level itself.
            var report = NewReport("=Fields.Name +");
            var engine = LocalEngine(report);

            var failure = Assert.IsType<EngineException>(Process(engine, PageData(report)).Error);
            Assert.Contains(failure.Errors.SelectMany(e => e.ChildErrors ?? Enumerable.Empty<EngineError>()), e => e is ParseExpressionEngineError);

            // With no handler on ProcessReportCompleted, the failure comes to the callback.
            Exception error = null;
            var failed = new ManualResetEvent(false);
            // A fresh engine is used here because the first one still has a ProcessReportCompleted
            // handler attached.
            LocalEngine(report).ProcessReport(new Dictionary<string, string> { { "Size", "2" } }, PageData(report), new AsyncReportProcessorAction<int> { Result = n => { }, AsyncError = e => { error = e; failed.Set(); } });
            Assert.True(failed.WaitOne(30000));
            Assert.IsType<EngineException>(error);

            // "x" is not a page number, so the range is rejected with the message of
            // InvalidPageRangeEngineError.
            Read<IEnumerable<Page>>(cb => engine.GetPageRange("3-x", cb), out error);
            Assert.IsType<EngineException>(error);
            Assert.Equal(new InvalidPageRangeEngineError().Message, error.Message);
        }

        [Fact]
        public void PageSettingsGoToPageSettingsDataAndComeBackAsAStandardPaperInTheRegionsUnit()
        {
            var settings = new PageSettings(new PaperSize(new Measure(8.5, Unit.Inches), new Measure(11, Unit.Inches)), PageOrientation.Landscape,
                new MarginSettings { LeftMargin = new Measure(10, Unit.Millimeters), TopMargin = Cm(2), RightMargin = Cm(1), BottomMargin = Cm(1), Mirrored = true });
            // Sizes become pixels at 96 per inch: 8.5 in gives 816 and 11 in gives 1056. Each
            // margin keeps its original unit alongside its pixel value.
            var data = settings.ToPageSettingsData();
            Assert.Equal(816, data.Width, 6);
            Assert.Equal(1056, data.Height, 6);
            Assert.True(data.IsLandscape);
            Assert.True(data.IsMirrored);
            Assert.Equal(Unit.Millimeters, data.LeftMarginUnit);
            Assert.Equal(new Measure(10, Unit.Millimeters).InPixels, data.LeftMargin, 6);

            // Back, as the viewer's GetCurrentPageSettings does: the paper is found by its size.
            var paper = PaperSize.GetPaperSizeByDimensions(data.Width, data.Height);
            Assert.Equal("Letter", paper.Name);
            // Letter is 8.5 by 11 inches, which rounded to two decimals in millimeters is 215.9 by
            // 279.4.
            paper.ConvertMeasuresTo(Unit.Millimeters);
            paper.RoundMeasuresTo(2);
            Assert.Equal(215.9, paper.Width.Value, 6);
            Assert.Equal(279.4, paper.Height.Value, 6);
            var margins = new MarginSettings { LeftMargin = new Measure(data.LeftMargin, Unit.Pixels), TopMargin = new Measure(data.TopMargin, Unit.Pixels), RightMargin = new Measure(0, Unit.Pixels), BottomMargin = new Measure(0, Unit.Pixels) };
            // The 10 mm margin is 0.3937 in and rounds to 0.39; the 2 cm margin is 0.787 in and
            // rounds to 0.79.
            margins.ConvertMeasuresTo(Unit.Inches);
            margins.RoundMeasuresTo(2);
            Assert.Equal(0.39, margins.LeftMargin.Value, 6);
            Assert.Equal(0.79, margins.TopMargin.Value, 6);

            // A 500 by 500 pixel sheet matches no standard paper, so it gets the localized
            // custom-size name.
            var custom = PaperSize.GetPaperSizeByDimensions(500, 500);
            Assert.Equal(Synetors.Controls.Reports.SR.CustomPaperSize, custom.Name);
        }

        /// <summary>
        /// A region that reports itself as metric makes the page-settings dialog show its values in
        /// millimeters.
        /// </summary>
        private class Metric : IRegionInfo
        {
            public bool IsMetric { get { return true; } }
        }

        [Fact]
        public void ThePageSettingsDialogShowsMillimetersInAMetricRegionAndOkRepaginatesInPixelsThenCloses()
        {
            var data = new PageSettings(new PaperSize(new Measure(210, Unit.Millimeters), new Measure(297, Unit.Millimeters)), PageOrientation.Portrait,
                new MarginSettings { LeftMargin = Cm(1), TopMargin = Cm(2), RightMargin = Cm(1), BottomMargin = Cm(1) }).ToPageSettingsData();
            PageSettingsData repaginated = null;
            var closed = 0;
            // The model takes a repaginate callback, which records the settings it is given, and a
            // close callback, which counts calls.
            var model = new Synetors.Controls.Reports.Primitives.PageSettingsViewModel(data, d => repaginated = d, () => closed++, new Metric());
            Assert.Equal("A4", model.PaperName);
            Assert.Equal(210, model.PaperWidth, 6);
            // The 2 cm top margin appears as 20 in the dialog's millimeter unit.
            Assert.Equal(20, model.TopMargin, 6);

            // Picking a named paper fills in its dimensions, 215.9 mm wide for Letter. Editing a
            // dimension by hand then switches the name to the custom-size entry.
            model.PaperName = "Letter";
            Assert.Equal(215.9, model.PaperWidth, 6);
            model.PaperHeight = 200;
            Assert.Equal(Synetors.Controls.Reports.SR.CustomPaperSize, model.PaperName);
            model.IsPortrait = false;
            // 25.4 mm is one inch, which is why the left margin comes back as 96 pixels.
            model.LeftMargin = 25.4;

            // Cancel closes without repaginating, and OK repaginates and closes, so closed ends at
            // 2 with a single repagination.
            model.CancelCommand.Execute(null);
            Assert.Null(repaginated);
            model.OkCommand.Execute(null);
            Assert.Equal(2, closed);
            // The Letter width of 215.9 mm converts to about 816 pixels, so the check only holds
            // to one decimal place.
            Assert.Equal(816, repaginated.Width, 1);
            Assert.Equal(new Measure(200, Unit.Millimeters).InPixels, repaginated.Height, 6);
            Assert.True(repaginated.IsLandscape);
            Assert.Equal(96, repaginated.LeftMargin, 6);
            Assert.Equal(Unit.Millimeters, repaginated.LeftMarginUnit);
        }

        [Fact]
        public void AnErrorStateTakesTheEngineErrorsAndDetailOnlyFromAnEngineException()
        {
            // A plain exception gives only its message: the state is fatal and has no engine
            // errors.
            var plain = new ErrorState(new InvalidOperationException("Broken"));
            Assert.Equal("Broken", plain.Message);
            Assert.True(plain.IsFatal);
            Assert.Null(plain.Errors);

            var engineError = new GetPageRangeEngineError(new InvalidOperationException("No page"), ErrorSeverity.Error);
            var engineException = new EngineException("Processing failed") { Detail = "While reading page 4." };
            engineException.AddError(engineError);
            // From an EngineException the state takes the message, the added errors and a combined
            // detail. The engine error's detail comes first and the exception's own Detail is at
            // the end.
            var state = new ErrorState(engineException);
            Assert.Equal("Processing failed", state.Message);
            Assert.True(state.IsFatal);
            Assert.Same(engineError, state.Errors.Single());
            Assert.True(state.HasDetail);
            Assert.Contains(engineError.Detail, state.Detail);
            Assert.EndsWith("While reading page 4.", state.Detail);

            // The string form of the constructor lets the caller mark the state as not fatal.
            var nonFatal = new ErrorState("Page missing", false);
            Assert.False(nonFatal.IsFatal);
        }

        [Fact]
        public void SettingsTellWhenTheirRequiredValuesAreSetAndAParameterIsReadyOnItsFirstValue()
        {
            var client = new ClientRenderSettings();
            // Client settings count as configured once a definition URI is set. The data-source
            // check passes when no data sources are listed, fails while a listed source has no
            // items, and passes again once ItemsSource is set.
            Assert.False(client.IsRequiredConfigurationSet());
            client.DefinitionUri = new Uri("Reports/Items.igr", UriKind.Relative);
            Assert.True(client.IsRequiredConfigurationSet());
            Assert.True(client.IsRequiredDataSource());
            var dataSource = new Synetors.Controls.Reports.DataSource { TargetDataSource = "Items" };
            client.DataSources.Add(dataSource);
            Assert.False(client.IsRequiredDataSource());
            dataSource.ItemsSource = new[] { new Item() };
            Assert.True(client.IsRequiredDataSource());

            // Server settings also need the service endpoint before they count as configured.
            var server = new ServerRenderSettings { DefinitionUri = new Uri("Items.igr", UriKind.Relative) };
            Assert.False(server.IsRequiredConfigurationSet());
            server.ServiceEndpointUri = new Uri("http://localhost/ReportService.svc");
            Assert.True(server.IsRequiredConfigurationSet());

            var parameter = new Synetors.Controls.Reports.Parameter { ParameterName = "Title" };
            int ready = 0;
            parameter.ParameterReady += (s, e) => ready++;
            // ParameterReady fires on the first value only; later values replace the value without
            // raising it again.
            parameter.ParameterValue = "Stock";
            parameter.ParameterValue = "Sales";
            Assert.Equal(1, ready);
            Assert.Equal("Sales", parameter.ParameterValue);
        }
    

        private const string Fonts = "/usr/share/fonts/truetype/dejavu/";

        /// <summary>
        /// A TrueType collection of the given fonts: the "ttcf" header with each font's offset,
        /// then the fonts, whose table offsets are moved by where each font starts.
        /// </summary>
        private static byte[] Collection(params byte[][] fonts)
        {
            var result = new List<byte>();
            // Header: the tag, version 1.0, then the font count as a 32-bit big-endian number of
            // which only the low byte is written, so at most 255 fonts fit. One 4-byte offset per
            // font follows.
            result.AddRange(new byte[] { (byte)'t', (byte)'t', (byte)'c', (byte)'f', 0, 1, 0, 0, 0, 0, 0, (byte)fonts.Length });
            // Fonts begin after the 12-byte header and the offset array. For two fonts they start
            // at byte 20, and the second starts after the first font's body padded to a multiple
            // of 4.
            int start = 12 + 4 * fonts.Length;
            var bodies = new List<byte>();
            foreach (var font in fonts)
            {
                int offset = start + bodies.Count;
                result.AddRange(new[] { (byte)(offset >> 24), (byte)(offset >> 16), (byte)(offset >> 8), (byte)offset });
                var body = (byte[])font.Clone();
                // The table count sits at bytes 4 and 5 of the font's own directory, and table
                // records follow from byte 12, 16 bytes each. Byte 8 of each record is the table's
                // offset. Collection offsets count from the start of the whole file, so each one
                // is raised by where this font begins.
                for (int table = 0; table < (body[4] << 8 | body[5]); table++)
                {
                    int at = 12 + 16 * table + 8;
                    int moved = (body[at] << 24 | body[at + 1] << 16 | body[at + 2] << 8 | body[at + 3]) + offset;
                    body[at] = (byte)(moved >> 24); body[at + 1] = (byte)(moved >> 16); body[at + 2] = (byte)(moved >> 8); body[at + 3] = (byte)moved;
                }
                bodies.AddRange(body);
                // Each body is padded with zeros to a 4-byte boundary so the next font's offset
                // stays aligned.
                bodies.AddRange(new byte[(4 - body.Length % 4) % 4]);
            }
            result.AddRange(bodies);
            return result.ToArray();
        }

        [Fact]
        public void EmbeddedFontDataFillsTheSlotOfItsStyleAndACollectionIsSplitIntoItsFonts()
        {
            // The font is read from a system font directory, so the test needs those files to be
            // installed.
            var bold = System.IO.File.ReadAllBytes(Fonts + "DejaVuSans-Bold.ttf");
            var font = new EmbeddedFont { Name = "DejaVu Sans" };
            font.AddFontData(bold);
            // Bold data fills only the bold slot, and the same array instance is kept; the normal
            // slot stays empty.
            Assert.Same(bold, font.GetFontData(FontStyle.Normal, FontWeight.Bold));
            Assert.Null(font.GetFontData(FontStyle.Normal, FontWeight.Normal));

            var regular = System.IO.File.ReadAllBytes(Fonts + "DejaVuSans.ttf");
            var oblique = System.IO.File.ReadAllBytes(Fonts + "DejaVuSans-Oblique.ttf");
            font.AddFontData(Collection(regular, oblique));
            foreach (var split in new[] { font.GetFontData(FontStyle.Normal, FontWeight.Normal), font.GetFontData(FontStyle.Italic, FontWeight.Normal) })
            {
                Assert.NotNull(split);
                // Each font split out of the collection must start with the TrueType version tag
                // 0x00010000 rather than the collection tag.
                Assert.Equal(new byte[] { 0, 1, 0, 0 }, split.Take(4));
            }
        }
    }
}
