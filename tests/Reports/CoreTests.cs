/*
 * Tests the report library's core services: measures and their conversions, paper size and margin
 * presets, region-aware type converters, validators, engine errors and their data-contract form,
 * logging filtered by tag and level, the global composition host, splitting TrueType collections,
 * report versions, and the type and UI-thread helpers. Static state such as the LogService
 * settings, InternalCompositionHost.Container and UiThreadHelper.UiThreadDispatcher is set inside
 * each test and cleared or switched off at its end. Private helpers at the bottom fake a
 * region-aware descriptor context and build a font collection from two font files read from disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Threading;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Expressions;
using Synetors.Reports.Logging;
using Synetors.Reports.Server;
using Xunit;

namespace Synetors.Tests.Reports
{
    using SR = Synetors.Reports.SR;

    public class CoreTests
    {
        // a. measures
        [Fact]
        public void MeasuresParseConvertRoundAndIncrease()
        {
            var measure = new Measure("2.5cm");
            Assert.Equal(Unit.Centimeters, measure.Unit);
            Assert.Equal(2.5, measure.Value);
            Assert.Equal("2.5cm", measure.ToString());
            // 2.5 cm is 2.5 / 2.54 = 0.984252 in, and at 72 points to the inch that is 70.866142
            // pt.
            Assert.Equal(0.984252, measure.ConvertTo(Unit.Inches).Value, 6);
            Assert.Equal(70.866142, measure.InPoints, 6);
            // One inch is 96 pixels, and 72 points make an inch, or 1440 twips. The text form
            // allows spaces around the number and the unit.
            Assert.Equal(96, new Measure(1, Unit.Inches).InPixels, 9);
            Assert.Equal(1440, new Measure(72, Unit.Points).InTwips, 9);
            Assert.Equal(25.4, new Measure(" 1 in ").InMillimeters, 9);
            // RoundTo(2) keeps two decimals in the same unit, so 2.546 becomes 2.55.
            Assert.Equal(new Measure(2.55, Unit.Centimeters), new Measure(2.546, Unit.Centimeters).RoundTo(2));
            // IncreaseBy adds in pixels: 1 in is 96 px, and adding 4 gives 100 px.
            Assert.Equal(new Measure(100, Unit.Pixels), new Measure(1, Unit.Inches).IncreaseBy(4));
            // 1 in and 72 pt are the same length, so the tolerant comparison accepts them, while
            // Equals treats the two as different.
            Assert.True(Measure.EqualsTolerance(new Measure(1, Unit.Inches), new Measure(72, Unit.Points)));
            Assert.NotEqual(new Measure(1, Unit.Inches), new Measure(72, Unit.Points));
        }

        [Fact]
        public void MeasureTextWithUnknownUnitOrBadNumberIsRefused()
        {
            var unknown = Assert.Throws<ArgumentException>(() => new Measure("2.5xy"));
            Assert.Equal(SR.InvalidMeasureUnitErrorMsg("xy"), unknown.Message);
            Assert.Equal("The measure unit 'xy' is not valid.", unknown.Message);
            // A comma as the decimal separator is refused, and the whole text appears in the
            // message.
            var bad = Assert.Throws<ArgumentException>(() => new Measure("2,5cm"));
            Assert.Equal(SR.InvalidMeasureValueErrorMsg("2,5cm"), bad.Message);
            Assert.Throws<ArgumentNullException>(() => new Measure(null));
        }

        // b. page presets
        [Fact]
        public void PaperSizesCarryTheirNamesAndPageSettingsComeFromTheViewer()
        {
            var sizes = PaperSizesHelper.PaperSizes;
            // There are twenty presets, each with its own non-empty name, and Letter comes first.
            Assert.Equal(20, sizes.Count);
            Assert.Equal(20, sizes.Select(s => s.Name).Distinct().Count());
            Assert.DoesNotContain(sizes, s => string.IsNullOrEmpty(s.Name));
            Assert.Equal("Letter", sizes[0].Name);

            // 816 × 1056 px is 8.5 × 11 in at 96 px per inch, which is the Letter size. The
            // negative right margin and the NaN top margin both come out as 0, and the left margin
            // of 96 px is 1 in.
            var data = new PageSettingsData { Width = 816, Height = 1056, LeftMargin = 96, RightMargin = -5, TopMargin = double.NaN, BottomMargin = 48, IsMirrored = true };
            var settings = data.ToPageSettings();
            // A size that matches a preset gets that preset's name on a separate instance, not the
            // list's own object.
            var named = PaperSizesHelper.GetPaperSize(settings.PaperSize);
            Assert.Equal("Letter", named.Name);
            Assert.NotSame(sizes[0], named);
            Assert.Equal(96, settings.Margin.Left.InPixels);
            Assert.Equal(0, settings.Margin.Right.Value);
            Assert.Equal(0, settings.Margin.Top.Value);
            Assert.True(settings.Margin.Mirrored);

            data.IsLandscape = true;
            var landscape = data.ToPageSettings().PaperSize;
            // Landscape swaps the sides, so the width becomes the 1056 px height.
            Assert.Equal(1056, landscape.Width.InPixels);
            var unnamed = PaperSizesHelper.GetPaperSize(landscape);
            // When no preset matches, GetPaperSize returns the object it was given.
            Assert.Same(landscape, unnamed);

            var narrow = MarginsHelper.Narrow;
            Assert.Equal(new Measure(0.5, Unit.Inches), narrow.Left);
            // Each read of DefaultMargins builds a new Margin.
            Assert.NotSame(MarginsHelper.DefaultMargins, MarginsHelper.DefaultMargins);
            Assert.True(MarginsHelper.Mirrored.Mirrored);
        }

        // c. conversion and validation
        [Fact]
        public void ConvertersFollowTheRegionsUnits()
        {
            var measures = new RegionMeasureConverter();
            // The output unit follows the region: a metric region writes 1 in as "2.54 cm", and a
            // non-metric region writes 72 pt as "1 in". Reading converts the other way, so "2.54
            // cm" becomes 1 in.
            Assert.Equal("2.54 cm", measures.ConvertTo(Region(true), null, new Measure(1, Unit.Inches), typeof(string)));
            Assert.Equal("1 in", measures.ConvertTo(Region(false), null, new Measure(72, Unit.Points), typeof(string)));
            var read = (Measure)measures.ConvertFrom(Region(false), null, "2.54 cm");
            Assert.Equal(Unit.Inches, read.Unit);
            Assert.Equal(1, read.Value, 9);
            // Unreadable text gives a zero measure rather than an exception.
            Assert.Equal(0, ((Measure)measures.ConvertFrom(Region(true), null, "wide")).Value);

            var margins = new MarginConverter();
            Assert.Equal("2.54 cm, 2.54 cm, 2.54 cm, 2.54 cm", margins.ConvertTo(Region(true), null, MarginsHelper.Normal, typeof(string)));
            // Each part is read into the region's unit, so every readable part becomes 1 in. The
            // margin ends up 1 in on all four sides despite the unreadable "x", and the
            // "(mirrored)" suffix sets Mirrored.
            var margin = (Margin)margins.ConvertFrom(Region(false), null, "1 in, 72pt, 2.54cm, x (mirrored)");
            Assert.Equal(1, margin.Left.Value, 9);
            Assert.Equal(1, margin.Top.Value, 9);
            Assert.Equal(1, margin.Right.Value, 9);
            Assert.Equal(new Measure(1, Unit.Inches), margin.Bottom);
            Assert.True(margin.Mirrored);

            var language = new Synetors.Reports.Language("fr-FR");
            // The converter shows a language by its culture's display name.
            Assert.Equal(CultureInfo.GetCultureInfo("fr-FR").DisplayName, new LanguageConverter().ConvertTo(null, null, language, typeof(string)));
            Assert.Equal("fr-FR", new Synetors.Reports.Language("fr-FR").Value);
        }

        [Fact]
        public void ValidatorsRefuseBadValuesWithTheirMessages()
        {
            string message;
            Assert.False(new PositiveMeasureValidator().Validate("Width", new Measure(0, Unit.Points), null, out message));
            Assert.Equal("The Width must be positive.", message);
            Assert.False(new NotNegativeMeasureValidator().Validate("Height", new Measure(-1, Unit.Points), null, out message));
            Assert.Equal("The Height cannot be negative.", message);
            // A NaN length gets its own message, distinct from the one for a negative value.
            Assert.False(new NotNegativeMeasureValidator().Validate("Height", new Measure(double.NaN, Unit.Points), null, out message));
            Assert.Equal("The Height must be a number.", message);
            // 1 px is not greater than 1 px. 0.5 pt is below 1 px, which is 0.75 pt, so the
            // message adds that point figure. 1 pt is about 1.33 px and passes.
            Assert.False(new GreaterThanOneMeasureValidator().Validate("Size", new Measure(1, Unit.Pixels), null, out message));
            Assert.Equal("The Size must be greater than 1px.", message);
            Assert.False(new GreaterThanOneMeasureValidator().Validate("Size", new Measure(0.5, Unit.Points), null, out message));
            Assert.Equal("The Size must be greater than 1px (0.75pt).", message);
            Assert.True(new GreaterThanOneMeasureValidator().Validate("Size", new Measure(1, Unit.Points), null, out message));
            Assert.False(new NotNegativeThicknessValidator().Validate("Padding", new Synetors.Reports.Thickness(new Measure(1, Unit.Points), new Measure(-1, Unit.Points), new Measure(1, Unit.Points), new Measure(1, Unit.Points)), null, out message));
            Assert.Equal("The Padding cannot be negative.", message);
            Assert.False(new NotNegativeMarginValidator().Validate("Margin", new Margin { Left = new Measure(-1, Unit.Inches) }, null, out message));
            Assert.Equal(SR.MarginIsNegativeErrorMsg, message);

            // The page is 8.5 × 11 in with Normal margins of 2.54 cm, or 1 in, per side. A left
            // margin of 8 in is refused against the 8.5 in width, while a top margin of 8 in
            // passes against the 11 in height. Once the page is landscape, the height is the 8.5
            // in side and the same top margin is refused.
            var report = new Report { PageSettings = new PageSettings { PaperSize = new PaperSize { Width = new Measure(8.5, Unit.Inches), Height = new Measure(11, Unit.Inches) }, Margin = MarginsHelper.Normal } };
            Assert.False(new MarginWidthValidator().Validate("Left", new Measure(8, Unit.Inches), report, out message));
            Assert.Equal(SR.MarginIsTooWideErrorMsg, message);
            Assert.True(new MarginHeightValidator().Validate("Top", new Measure(8, Unit.Inches), report, out message));
            report.PageSettings.Landscape = true;
            Assert.False(new MarginHeightValidator().Validate("Top", new Measure(8, Unit.Inches), report, out message));
            Assert.Equal(SR.MarginIsTooHighErrorMsg, message);
            // Without a report there is no page to measure against.
            Assert.False(new MarginHeightValidator().Validate("Top", new Measure(1, Unit.Inches), null, out message));
            Assert.Equal(SR.ReportNotFoundErrorMsg, message);
        }

        // d. engine errors
        [Fact]
        public void EngineErrorsKeepMessageDetailAndChildren()
        {
            // The message names the data source and the severity defaults to Fatal. Detail holds
            // the exception text, with the inner message after an InnerExceptionMessage line.
            var error = new DataEngineError("Orders", new InvalidOperationException("boom", new Exception("deep")));
            Assert.Equal("An error occurred in the data source 'Orders'.", error.Message);
            Assert.Equal(ErrorSeverity.Fatal, error.ErrorSeverity);
            Assert.Contains("boom", error.Detail);
            Assert.Contains(SR.InnerExceptionMessage + Environment.NewLine + "deep", error.Detail);
            Assert.Equal(string.Empty, new InvalidPageRangeEngineError().Detail);

            error.AddChildError(new DataSourceNotFoundEngineError("Customers", ErrorSeverity.Warning));
            // With one child added, Detail becomes that child's message plus a newline, and the
            // exception text no longer appears.
            Assert.Equal(SR.DataSourceNotFoundErrorMsg("Customers") + Environment.NewLine, error.Detail);

            var exception = new InternalEngineException("failed", error);
            // With detail on, Detail includes the exception's type name, and the engine errors
            // carried by the InternalEngineException are listed. With detail off, Detail is empty,
            // and an IOException yields no engine errors.
            var withDetail = new ReportProcessorServiceErrorData(exception, true);
            Assert.Equal("failed", withDetail.Message);
            Assert.Contains("InternalEngineException", withDetail.Detail);
            Assert.Same(error, withDetail.EngineErrorsList.Single());
            var plain = new ReportProcessorServiceErrorData(new IOException("disk"), false);
            Assert.Equal(string.Empty, plain.Detail);
            Assert.Empty(plain.EngineErrorsList);
        }

        [Fact]
        public void ErrorListSurvivesDataContractRoundTrip()
        {
            var data = new ReportProcessorServiceErrorData(new InternalEngineException("failed"), false);
            var first = new DataEngineError("Orders", ErrorSeverity.Warning);
            first.AddChildError(new ReportDefinitionNotFoundEngineError(new Uri("http://localhost/report.xml")));
            data.EngineErrorsList = new EngineError[] { first, new DataSourceNotFoundEngineError("Customers"), new ParseExpressionEngineError("=1+", "Syntax", new Label { Name = "Title" }),
                new RecursiveParameterDefinitionEngineError("MinQty", "Orders"), new ReportStorageEngineError("disk full", ErrorSeverity.Error) };

            // The serializer is created for ReportProcessorServiceErrorData alone, yet each
            // subclass in EngineErrorsList comes back as its own type, with its message, severity,
            // child errors and ItemId.
            var serializer = new DataContractSerializer(typeof(ReportProcessorServiceErrorData));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, data);
            stream.Position = 0;
            var read = (ReportProcessorServiceErrorData)serializer.ReadObject(stream);

            Assert.Equal(data.EngineErrorsList.Select(e => e.GetType()), read.EngineErrorsList.Select(e => e.GetType()));
            Assert.Equal(data.EngineErrorsList.Select(e => e.Message), read.EngineErrorsList.Select(e => e.Message));
            Assert.Equal(ErrorSeverity.Warning, read.EngineErrorsList[0].ErrorSeverity);
            Assert.Equal(SR.ReportNotFoundErrorUriMsg(new Uri("http://localhost/report.xml")), read.EngineErrorsList[0].ChildErrors.Single().Message);
            // ItemId comes from the Name of the Label passed to the parse error.
            Assert.Equal("Title", ((LocalizableEngineError)read.EngineErrorsList[2]).ItemId);
        }

        // e. logging
        [Fact]
        public void LoggersWriteAsLevelAndTagsAllow()
        {
            LogService.IsEnabled = true;
            LogService.EnabledTags = new[] { "Engine" };
            LogService.LogLevel = LogLevel.Warning;
            // LogService is static, so the test sets every setting it relies on and clears the
            // stream before logging anything.
            LogService.ResetLog();

            var logger = LogManager.GetLogger("Engine");
            // Loggers are cached per set of tags, and the order of the tags does not matter.
            Assert.Same(logger, LogManager.GetLogger("Engine"));
            Assert.Same(LogManager.GetLogger("Engine", "Viewer"), LogManager.GetLogger("Viewer", "Engine"));
            // At Warning level, Error and Warn are written and Info is not. The logger tagged both
            // Engine and Viewer writes nothing even at Fatal, since its Viewer tag is not enabled.
            logger.Error("kept error");
            logger.WarnFormatted("kept {0}", 42);
            logger.Info("dropped info");
            LogManager.GetLogger("Engine", "Viewer").Fatal("dropped tag");

            var text = Encoding.UTF8.GetString(LogService.LoggedStream.ToArray());
            Assert.Contains("[Engine] Message=kept error", text);
            Assert.Contains("[Engine] Message=kept 42", text);
            Assert.DoesNotContain("dropped", text);

            LogService.ResetLog();
            Assert.Equal(0, LogService.LoggedStream.Length);
            // Off drops even Fatal, and with EnabledTags null nothing passes even at Debug, so the
            // stream stays empty.
            LogService.LogLevel = LogLevel.Off;
            logger.Fatal("off");
            LogService.LogLevel = LogLevel.Debug;
            LogService.EnabledTags = null;
            logger.Fatal("no tags");
            Assert.Equal(0, LogService.LoggedStream.Length);
            LogService.IsEnabled = false;
        }

        // f. MEF host
        [ReportDataSourceExport(ReportSearchPattern = "Orders*")]
        public class OrdersProvider : IReportDataSourceProvider
        {
            /// <summary>
            /// Joins the requested name and the Year value with a colon, so the result shows the
            /// call reached this provider with the given parameters.
            /// </summary>
            public object GetDataSource(string name, IDictionary<string, ParameterValue> reportParameters)
            {
                return name + ":" + reportParameters["Year"].Value;
            }
        }

        [Fact]
        public void CompositionHostFindsExportedDataSourceProviders()
        {
            // The container is static; clearing it before and after the test keeps this test
            // independent of any other that initializes it.
            InternalCompositionHost.Container = null;
            try
            {
                var container = InternalCompositionHost.Initialize(new TypeCatalog(typeof(OrdersProvider)));
                var export = container.GetExports<IReportDataSourceProvider, IReportDataSourceProviderCapabilities>().Single();
                // The search pattern set on the ReportDataSourceExport attribute arrives as export
                // metadata.
                Assert.Equal("Orders*", export.Metadata.ReportSearchPattern);
                var parameters = new Dictionary<string, ParameterValue> { { "Year", new ParameterValue { Name = "Year", Value = 2024 } } };
                Assert.Equal("Orders:2024", export.Value.GetDataSource("Orders", parameters));

                // A second Initialize is refused, and the first container stays in place.
                var again = Assert.Throws<InvalidOperationException>(() => InternalCompositionHost.Initialize(new TypeCatalog(typeof(OrdersProvider))));
                Assert.Equal(SR.GlobalContainerAlreadyInitializedErrorMsg, again.Message);
                Assert.Same(container, InternalCompositionHost.Container);
            }
            finally
            {
                InternalCompositionHost.Container = null;
            }
        }

        /// <summary>
        /// ImportMany collects every provider export together with its capabilities metadata;
        /// SatisfyImports fills the property.
        /// </summary>
        public class ProvidersConsumer
        {
            [System.ComponentModel.Composition.ImportMany]
            public IEnumerable<Lazy<IReportDataSourceProvider, IReportDataSourceProviderCapabilities>> Providers { get; set; }
        }

        [Fact]
        public void CompositionInitializerDiscoversProvidersInTheLoadedAssemblies()
        {
            InternalCompositionHost.Container = null;
            try
            {
                var consumer = new ProvidersConsumer();
                // With no container yet, SatisfyImports builds one from the loaded assemblies,
                // which include this class's OrdersProvider.
                InternalCompositionInitializer.SatisfyImports(consumer);
                Assert.Equal("Orders*", consumer.Providers.Single(p => p.Value is OrdersProvider).Metadata.ReportSearchPattern);
                Assert.NotNull(InternalCompositionHost.Container);
                // A part that has exports of its own is refused, with "part" as the parameter
                // name.
                var exporting = Assert.Throws<ArgumentException>(() => InternalCompositionInitializer.SatisfyImports(new OrdersProvider()));
                Assert.Equal("part", exporting.ParamName);
                Assert.Contains("has exports", exporting.Message);

                // Once the process has laid out a type whose field's class Mono cannot lay out (as reading all types does), a new composition leaves it out.
                var rowExpansion = typeof(Report).Assembly.GetType("Synetors.Controls.Grids.RowExpansionChangedEventArgs");
                Assert.Throws<TypeLoadException>(() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(rowExpansion.TypeHandle));
                // The container is cleared after the failed type load, so the next SatisfyImports
                // composes from scratch.
                InternalCompositionHost.Container = null;
                InternalCompositionInitializer.SatisfyImports(consumer);
                Assert.Contains(consumer.Providers, p => p.Value is OrdersProvider);
            }
            finally
            {
                InternalCompositionHost.Container = null;
            }
        }

        // g. fonts
        [Fact]
        public void TrueTypeCollectionSplitsIntoItsFonts()
        {
            var sans = File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
            var serif = File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSerif.ttf");
            var collection = BuildCollection(sans, serif);

            Assert.True(TtcSplitter.IsTtcFont(collection));
            Assert.False(TtcSplitter.IsTtcFont(sans));
            var splitter = new TtcSplitter(collection);
            Assert.Equal(2u, splitter.TtfCount);
            var fonts = splitter.Split().ToList();
            Assert.Equal(2, fonts.Count);
            // Each split font carries the same tables as its source. They are compared by tag and
            // content because the offsets differ.
            Assert.Equal(Tables(sans), Tables(fonts[0]));
            Assert.Equal(Tables(serif), Tables(fonts[1]));
            Assert.False(TtcSplitter.IsTtcFont(fonts[0]));
        }

        [Fact]
        public void TtcSplitterRefusesFontsThatAreNoCollection()
        {
            var sans = File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
            var refused = Assert.Throws<ArgumentException>(() => new TtcSplitter(sans));
            Assert.Equal(SR.FontNotTrueTypeCollectionErrorMsg, refused.Message);
            // Cutting the collection to 4000 bytes leaves tables past the end, and the
            // ArgumentException comes from building or splitting those cut bytes.
            var truncated = BuildCollection(sans).Take(4000).ToArray();
            Assert.Throws<ArgumentException>(() => new TtcSplitter(truncated).Split().ToList());
        }

        // h. versions
        [Fact]
        public void ReportVersionsParseAndCompare()
        {
            // A third part is accepted and dropped: "1.10.3" has major 1 and minor 10, and it
            // prints as "1.10".
            var version = ReportVersion.Parse("1.10.3");
            Assert.Equal(1, version.Major);
            Assert.Equal(10, version.Minor);
            // Minor parts compare as numbers, so 10 is greater than 9.
            Assert.True(version > ReportVersion.Parse("1.9"));
            Assert.True(ReportVersion.Parse("1.9") < ReportVersion.Parse("2.0"));
            Assert.True(ReportVersion.Parse("1.0") == ReportVersion.CurrentVersion);
            Assert.True(ReportVersion.Parse("1.0") != null);
            Assert.Equal("1.10", version.ToString());

            var format = Assert.Throws<FormatException>(() => ReportVersion.Parse("2"));
            Assert.Equal("The report version '2' is not in the form major.minor.", format.Message);
            // A string argument is refused instead of being parsed.
            var compare = Assert.Throws<ArgumentException>(() => version.CompareTo("1.0"));
            Assert.Equal(SR.ReportVersionInvalidArgumentErrorMsg, compare.Message);
            // Ordering against null throws, while != null simply returns true.
            Assert.Throws<ArgumentNullException>(() => version < null);
        }

        // i. helpers
        [Fact]
        public void TypesHelperMapsParsesAndLoadsTypes()
        {
            // ushort maps to the expressions Int type and decimal maps to Single; a type outside
            // the basic set, such as Uri, maps to null.
            Assert.Equal(BasicTypes.Instance.Int, TypesHelper.MapBasicTypeToExpressionsType(typeof(ushort)));
            Assert.Equal(BasicTypes.Instance.Single, TypesHelper.MapBasicTypeToExpressionsType(typeof(decimal)));
            Assert.Null(TypesHelper.MapBasicTypeToExpressionsType(typeof(Uri)));
            // GetValue parses text by type name, and empty text for a nullable type yields null.
            Assert.Equal(42, TypesHelper.GetValue("System.Int32, mscorlib", "42"));
            Assert.Null(TypesHelper.GetValue("System.Nullable`1<System.Int32>", ""));
            Assert.False(TypesHelper.IsValidArgument("System.Int32", "forty"));
            Assert.True(TypesHelper.IsBasicType("System.Nullable`1<System.DateTime>"));
            // GetBasicType unwraps a nullable type name to its underlying type.
            Assert.Equal(typeof(int), TypesHelper.GetBasicType("System.Nullable`1<System.Int32>"));

            // The helper keeps the first UI dispatcher it is given; this thread's serves the test.
            UiThreadHelper.UiThreadDispatcher = Dispatcher.CurrentDispatcher;
            try
            {
                Assert.Equal(typeof(int), TypesHelper.LoadType("System.Int32"));
                Assert.Equal(typeof(CoreTests), TypesHelper.LoadType(typeof(CoreTests).FullName + ", Synetors.Tests"));
                Assert.Equal(typeof(Uri), TypesHelper.LoadType(typeof(Uri).AssemblyQualifiedName));
            }
            finally
            {
                UiThreadHelper.UiThreadDispatcher = null;
            }
        }

        [Fact]
        public void UiThreadHelperRunsWorkAndHandsBackItsException()
        {
            UiThreadHelper.UiThreadDispatcher = Dispatcher.CurrentDispatcher;
            try
            {
                Assert.Equal(5, UiThreadHelper.EvaluateInUiThread(() => 2 + 3, e => e));
                var ran = false;
                UiThreadHelper.DoInUiThread(() => ran = true, e => e);
                Assert.True(ran);
                // The second delegate maps a thrown exception to the one that is rethrown: here
                // the InvalidOperationException "boom" becomes an EngineException that holds it as
                // InnerException.
                var thrown = Assert.Throws<EngineException>(() => UiThreadHelper.DoInUiThread(() => { throw new InvalidOperationException("boom"); }, e => new EngineException("wrapped", e)));
                Assert.Equal("boom", thrown.InnerException.Message);
            }
            finally
            {
                UiThreadHelper.UiThreadDispatcher = null;
            }
        }

        /// <summary>
        /// Builds a type-descriptor context whose property carries the metric flag that the
        /// converters read.
        /// </summary>
        private static ITypeDescriptorContext Region(bool isMetric)
        {
            return new RegionContext(new RegionProperty(isMetric));
        }

        /// <summary>
        /// The PropertyDescriptor members are stubs; only IsMetric, exposed through IRegionInfo,
        /// carries data.
        /// </summary>
        private class RegionProperty : PropertyDescriptor, IRegionInfo
        {
            public RegionProperty(bool isMetric) : base("Measure", null) { IsMetric = isMetric; }
            public bool IsMetric { get; private set; }
            public override Type ComponentType { get { return typeof(object); } }
            public override bool IsReadOnly { get { return false; } }
            public override Type PropertyType { get { return typeof(Measure); } }
            public override bool CanResetValue(object component) { return false; }
            public override object GetValue(object component) { return null; }
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) { }
            public override bool ShouldSerializeValue(object component) { return false; }
        }

        /// <summary>
        /// Instance, Container and GetService all return null, so the converters can reach the
        /// region only through PropertyDescriptor.
        /// </summary>
        private class RegionContext : ITypeDescriptorContext
        {
            public RegionContext(PropertyDescriptor property) { PropertyDescriptor = property; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        /// <summary>
        /// A TrueType collection of the fonts: its header, then each font's table directory with
        /// the offsets moved to where its tables go, then the tables, each padded to four bytes.
        /// </summary>
        private static byte[] BuildCollection(params byte[][] fonts)
        {
            var output = new List<byte>();
            // The header is two fixed big-endian words followed by the font count, 12 bytes in
            // all.
            output.AddRange(BigEndian(0x74746366));
            output.AddRange(BigEndian(0x00010000));
            output.AddRange(BigEndian((uint)fonts.Length));
            // One 4-byte offset per font is reserved here and filled in once the position of that
            // font's directory is known.
            int offsetsAt = output.Count;
            output.AddRange(new byte[4 * fonts.Length]);
            for (int f = 0; f < fonts.Length; f++)
            {
                var font = fonts[f];
                // A font's table count sits big-endian in bytes 4 and 5 of its header.
                int numTables = (font[4] << 8) | font[5];
                int directoryAt = output.Count;
                Put(output, offsetsAt + 4 * f, (uint)directoryAt);
                // Copies the 12-byte font header and the 16-byte table entries, so a font with 17
                // tables copies 12 + 272 = 284 bytes.
                output.AddRange(font.Take(12 + 16 * numTables));
                for (int t = 0; t < numTables; t++)
                {
                    int entry = 12 + 16 * t;
                    int offset = (int)ReadUInt(font, entry + 8), length = (int)ReadUInt(font, entry + 12);
                    // The copied entry's offset, at +8, is rewritten to where the table is about
                    // to be appended, counted from the start of the collection; the length at +12
                    // stays as it was.
                    Put(output, directoryAt + entry + 8, (uint)output.Count);
                    output.AddRange(font.Skip(offset).Take(length));
                    // Pads to a 4-byte boundary: a length of 10 adds 2 zero bytes, and a length of
                    // 12 adds none.
                    output.AddRange(new byte[(4 - length % 4) % 4]);
                }
            }
            return output.ToArray();
        }

        /// <summary>
        /// Maps each table's tag, the entry's first four ASCII bytes, to its content in Base64, so
        /// two fonts compare equal when their tables match wherever the tables lie.
        /// </summary>
        private static Dictionary<string, string> Tables(byte[] font)
        {
            int numTables = (font[4] << 8) | font[5];
            return Enumerable.Range(0, numTables).ToDictionary(
                t => Encoding.ASCII.GetString(font, 12 + 16 * t, 4),
                t => Convert.ToBase64String(font, (int)ReadUInt(font, 12 + 16 * t + 8), (int)ReadUInt(font, 12 + 16 * t + 12)));
        }

        private static uint ReadUInt(byte[] bytes, int at)
        {
            // Reads big-endian: the bytes 00 00 01 02 give 258.
            return (uint)(bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3]);
        }

        private static byte[] BigEndian(uint value)
        {
            // Writes the most significant byte first, so 0x01020304 gives 01, 02, 03, 04.
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static void Put(List<byte> target, int at, uint value)
        {
            // Overwrites four bytes already in the list; the List indexer throws if that range was
            // not reserved first.
            var bytes = BigEndian(value);
            for (int i = 0; i < 4; i++)
                target[at + i] = bytes[i];
        }
    }
}
