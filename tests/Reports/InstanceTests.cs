/*
 * Tests report instance items, which are pages, sections, labels, tables, images and lines tied to
 * definition items. The tests cover XML round-tripping, the visitor walk order, canceling a paged
 * export, post-processing dispatch, empty copies and pixel/point conversion. NewReport builds a
 * definition whose detail section holds a label, an image, a line and a one-cell table. NewPage
 * builds a matching instance page by hand, and its items keep references to those definition
 * items, so tests can compare by reference. PagesProcessor hands out prepared pages, and
 * CancelingDocument records the rendered page numbers and serves as its own cancelation provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Controls;
using Synetors.Reports.Engine;
using Xunit;
using Def = Synetors.Reports;
using Inst = Synetors.Reports.Instance;

namespace Synetors.Tests.Reports
{
    public class InstanceTests
    {
        /// <summary>
        /// A report whose detail section holds a label, an image, a line and a one-cell table.
        /// </summary>
        private static Def.Report NewReport()
        {
            var report = new Def.Report();
            // The section is 3 cm tall, and the table has one 2 cm column and one 1 cm detail row.
            var detail = new DetailSection { Height = new Measure(3, Unit.Centimeters) };
            report.Sections.Add(detail);
            detail.Children.Add(new Def.Label { Text = "Title", Foreground = new Color("Red"), FontWeight = FontWeight.Bold });
            detail.Children.Add(new Def.Image { ImageName = "logo" });
            detail.Children.Add(new Def.HorizontalLine { LineColor = new Color("Blue") });
            var table = new Def.Table();
            table.AddColumn(0, new Measure(2, Unit.Centimeters));
            table.AddRow(RowType.Detail, 0, new Measure(1, Unit.Centimeters));
            detail.Children.Add(table);
            return report;
        }

        /// <summary>
        /// The page the engine would make of NewReport: one section with the label (ZIndex 2), the
        /// table (ZIndex 1) holding one record with one field, the image (ZIndex 0) and the line.
        /// </summary>
        private static Inst.Page NewPage(Def.Report report)
        {
            var detail = report.Sections[0];
            var defTable = detail.Children.OfType<Def.Table>().Single();
            // Page number 3 is what the round-trip and cancelation tests look for.
            var page = new Inst.Page(report.PageSettings) { PageNumber = 3, WidthInPx = 800, HeightInPx = 1100 };
            var section = new Inst.Section(detail) { PositionYInPx = 40, HeightInPx = 113 };
            page.Sections.Add(section);
            // The label is hidden and has ZIndex 2, so the visitor test shows that hidden items
            // are still walked and that ordering follows ZIndex, not insertion.
            section.Items.Add(new Inst.Label(detail.Children.OfType<Def.Label>().Single()) { Text = "Title", ZIndex = 2, Visible = false });
            var table = new Inst.Table(defTable) { ZIndex = 1 };
            table.ColumnWidths.Add(75.5);
            var record = new Inst.TableRecord(defTable.RowsDefinition.Items[0]) { Row = 0 };
            // Reads the table's generated cell at (0, 0) as a definition label; the "cell" text is
            // what the visitor and post-processor record.
            record.Fields.Add(new Inst.TableRecordField { Column = 0, ColumnSpan = 1, Item = new Inst.Label((Def.Label)defTable.GetCell(0, 0)) { Text = "cell" } });
            table.Records.Add(record);
            section.Items.Add(table);
            // The image gets no ZIndex here, and it is walked first of the four items in the
            // visitor test.
            section.Items.Add(new Inst.Image(detail.Children.OfType<Def.Image>().Single()) { ImageBytes = new byte[] { 1, 2, 3 } });
            section.Items.Add(new Inst.HorizontalLine(detail.Children.OfType<Def.HorizontalLine>().Single()) { ZIndex = 3 });
            return page;
        }

        [Fact]
        public void PageSavesAndLoadsWithTheReportAsExternalDocument()
        {
            var report = NewReport();
            var page = NewPage(report);
            // An attached loader string on the label, read back after loading to show attached
            // values survive serialization.
            Inst.ReportItem.SetDataStoreLoaderTypeString(page.Sections[0].Items[0], "Loader");

            // The definition is wrapped as an external document on both the writer and the reader,
            // so references to definition objects load back as those same objects, which the
            // Assert.Same checks rely on.
            var document = new DataDocument(report);
            string xml = DataXmlWriter.SaveToString(page, new DataXmlWriterSettings { ExternalDocuments = new[] { document } });
            var loaded = DataXmlReader.LoadFromString<Inst.Page>(xml, new DataXmlReaderSettings { ExternalDocuments = new[] { document }, ReferenceCollector = null });

            Assert.Equal(3, loaded.PageNumber);
            Assert.Same(report.PageSettings, loaded.PageSettings);
            var section = loaded.Sections.Single();
            Assert.Same(report.Sections[0], section.RelatedSection);
            Assert.Equal(113, section.HeightInPx);
            var label = (Inst.Label)section.Items[0];
            Assert.Equal("Title", label.Text);
            Assert.False(label.Visible);
            // FontWeight and Foreground were never set on the instance label, so these values come
            // through its related definition label.
            Assert.Equal(FontWeight.Bold, label.FontWeight);
            Assert.Equal(new Color("Red"), label.Foreground);
            Assert.Same(section, label.Parent);
            Assert.Equal("Loader", Inst.ReportItem.GetDataStoreLoaderTypeString(label));
            var table = (Inst.Table)section.Items[1];
            Assert.Equal(new[] { 75.5 }, table.ColumnWidths);
            var field = table.Records.Single().Fields.Single();
            Assert.Equal("cell", ((Inst.Label)field.Item).Text);
            // After loading, a field's item has the field itself as parent, not the table.
            Assert.Same(field, field.Item.Parent);
            Assert.Same(report.Sections[0].Children.OfType<Def.Table>().Single().RowsDefinition.Items[0], table.Records[0].RelatedTabularRow);
            var image = (Inst.Image)section.Items[2];
            Assert.Equal(new byte[] { 1, 2, 3 }, image.ImageBytes);
            // The image name is likewise never set on the instance and comes from the definition
            // image.
            Assert.Equal("logo", image.ImageName);
            Assert.Equal(new Color("Blue"), ((Inst.HorizontalLine)section.Items[3]).LineColor);
        }

        private class RecordingVisitor : Inst.ReportItemVisitorBase
        {
            /// <summary>
            /// Items with only an Enter override record a single entry; containers also record a
            /// closing "/" entry on Leave.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public override void VisitEnter(Inst.Page page) { Calls.Add("Page"); }
            public override void VisitLeave(Inst.Page page) { Calls.Add("/Page"); }
            public override void VisitEnter(Inst.Section section) { Calls.Add("Section"); }
            public override void VisitLeave(Inst.Section section) { Calls.Add("/Section"); }
            public override void VisitEnter(Inst.Label label) { Calls.Add("Label:" + label.Text); }
            public override void VisitEnter(Inst.Table table) { Calls.Add("Table"); }
            public override void VisitLeave(Inst.Table table) { Calls.Add("/Table"); }
            public override void VisitEnter(Inst.TableRecord tableRecord) { Calls.Add("Record"); }
            public override void VisitEnter(Inst.TableRecordField tableRecordField) { Calls.Add("Field"); }
            public override void VisitEnter(Inst.Image image) { Calls.Add("Image"); }
            public override void VisitEnter(Inst.HorizontalLine horizontalLine) { Calls.Add("Line"); }
        }

        [Fact]
        public void VisitedBaseWalksAPageDepthFirstWithItemsByZIndex()
        {
            var visitor = new RecordingVisitor();
            new Inst.VisitedBase(visitor).Accept(NewPage(NewReport()));

            Assert.Equal(new[] { "Page", "Section", "Image", "Table", "Record", "Field", "Label:cell", "/Table", "Label:Title", "Line", "/Section", "/Page" },
                visitor.Calls);
        }

        /// <summary>
        /// A processor that has ended and hands out the given pages; a document that records the
        /// pages it renders and cancels after the first one, as the exporter's cancel would.
        /// </summary>
        private class PagesProcessor : IReportProcessor
        {
            /// <summary>
            /// Both pages are returned in one synchronous call; every member not used by the paged
            /// walk throws NotSupportedException, so any other call fails the test.
            /// </summary>
            public Inst.Page[] Pages;
            public event EventHandler<ReportProcessorEventArgs> ProcessReportStarted, ProcessReportCompleted, CancelProcessingCompleted, RepaginationCompleted;
            public event EventHandler<PageAvailableEventArgs> PageAvailable;
            public Def.Report ReportDefinition { get { return null; } }
            public bool HasEndedProcessing() { return true; }
            /// <summary>
            /// The range text is ignored, and the callback gets all pages at once.
            /// </summary>
            public void GetPageRange(string range, IAsyncReportProcessorAction<IEnumerable<Inst.Page>> callback) { callback.Result(Pages); }
            public void ProcessReport(IDictionary<string, string> parameters, PageSettingsData pageSettingsData, IAsyncReportProcessorAction<int> callback) { throw new NotSupportedException(); }
            public void ProcessReport(IDictionary<string, string> parameters, PageSettingsData pageSettingsData) { throw new NotSupportedException(); }
            public void CancelProcessing(bool cleanReportResources, IAsyncReportProcessorAction<bool> callback) { throw new NotSupportedException(); }
            public void HasEndedProcessing(IAsyncReportProcessorAction<bool> callback) { throw new NotSupportedException(); }
            public bool HasEndedRepaginating() { throw new NotSupportedException(); }
            public void HasEndedCancelProcessing(IAsyncReportProcessorAction<bool> callback) { throw new NotSupportedException(); }
            public void GetPage(int pageNumber, IAsyncReportProcessorAction<Inst.Page> callback) { throw new NotSupportedException(); }
            public void GetFragments(IAsyncReportProcessorAction<IEnumerable<Inst.Fragment>> callback) { throw new NotSupportedException(); }
            public void PageCount(IAsyncReportProcessorAction<int> callback) { throw new NotSupportedException(); }
            public void Repaginate(PageSettingsData pageSettingsData, IAsyncReportProcessorAction<int> callback) { throw new NotSupportedException(); }
            public void GetParametersValues(IDictionary<string, string> selectedParametersValues, IAsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>> callback) { throw new NotSupportedException(); }
            public void CloseProcessor() { throw new NotSupportedException(); }
        }

        private class CancelingDocument : IDocument, IReportExporterEventsNotifier, Inst.IReportItemVisitorCancelationProvider
        {
            public readonly List<int> Pages = new List<int>();
            public bool Canceled { get; private set; }
            public Inst.RenderResult BeginRender(Inst.IRenderableElement element)
            {
                var page = element as Inst.Page;
                if (page != null) Pages.Add(page.PageNumber);
                // DoNotRender is returned for each element; only the page numbers matter.
                return Inst.RenderResult.DoNotRender;
            }
            public Inst.RenderResult EndRender(Inst.IRenderableElement element)
            {
                // Cancelation turns on after the first page's EndRender and stays on through the
                // compound assignment.
                Canceled |= element is Inst.Page;
                return Inst.RenderResult.DoNotRender;
            }
            public void NotifyExportProgress(int elementsProcessed, int totalElements, bool isSaving) { }
            public void NotifyExportWarning(Exception warning) { }
            public void Initialize(IBitmapRenderingService bitmapRenderingService, string platform, IReportItemRendererFactory itemRendererFactory, Def.Report report, IEnumerable<EmbeddedFont> embeddedFonts, IReportExporterEventsNotifier exporterEventsNotifier) { }
            public void Export(Stream targetStream) { }
        }

        [Fact]
        public void APagedExportWalkStopsWhenTheCancelationProviderReportsCanceled()
        {
            var report = NewReport();
            var processor = new PagesProcessor { Pages = new[] { NewPage(report), NewPage(report) } };
            // The second page gets a different number, so a list holding only 3 proves the second
            // page never began.
            processor.Pages[1].PageNumber = 4;
            var document = new CancelingDocument();
            // The same object acts as the document, the events notifier and the cancelation
            // provider, so its Canceled flag is read during the walk.
            var visitor = new PagedReportVisitor(processor, document, document) { TotalPages = 2, CancelationProvider = document };

            visitor.VisitEnter();

            Assert.Equal(new[] { 3 }, document.Pages);
        }

        private class RecordingPostProcessor : Inst.IPostProcessor
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Label, Chart and Page have their own overloads; every other item falls to the
            /// ReportItem overload and records its type name.
            /// </summary>
            public void PostProcessReportItem(Inst.Label label) { Calls.Add("Label:" + label.Text); }
            public void PostProcessReportItem(Inst.Chart chart) { Calls.Add("Chart"); }
            public void PostProcessReportItem(Inst.Page page) { Calls.Add("Page"); }
            public void PostProcessReportItem(Inst.ReportItem reportItem) { Calls.Add(reportItem.GetType().Name); }
        }

        [Fact]
        public void FragmentAndLineCopiesAndPostProcessing()
        {
            var report = NewReport();
            var section = NewPage(report).Sections[0];
            var fragment = new Inst.Fragment { Position = 4, SafeHeight = 90, HeaderAndFooter = true, WidthInPx = 600 };
            fragment.Items.Add(section);

            // The empty copy keeps the fragment's own settings but none of its items.
            var copy = (Inst.Fragment)fragment.CreateNewEmptyReportItemBasedOn();
            Assert.NotSame(fragment, copy);
            Assert.Equal(new object[] { 4, 90d, true, 600d }, new object[] { copy.Position, copy.SafeHeight, copy.HeaderAndFooter, copy.WidthInPx });
            Assert.Empty(copy.Items);
            // Copying leaves the original fragment's item in place.
            Assert.Same(section, fragment.Items.Single());

            var processor = new RecordingPostProcessor();
            fragment.Process(processor);
            // Post-processing follows list order, not ZIndex, so the label comes before the table
            // and the image here, unlike in the visitor walk.
            Assert.Equal(new[] { "Fragment", "Section", "Label:Title", "Table", "TableRecord", "TableRecordField", "Label:cell", "Image", "HorizontalLine" }, processor.Calls);

            var line = (Inst.HorizontalLine)section.Items[3];
            line.PositionYInPx = 12;
            var lineCopy = (Inst.HorizontalLine)line.CreateNewEmptyReportItemBasedOn();
            Assert.Same(line.RelatedHorizontalLine, lineCopy.RelatedHorizontalLine);
            // The copy keeps position 12 and ZIndex 3, and its blue LineColor comes from the
            // shared definition line.
            Assert.Equal(new object[] { 12d, 3, new Color("Blue") }, new object[] { lineCopy.PositionYInPx, lineCopy.ZIndex, lineCopy.LineColor });
            processor.Calls.Clear();
            lineCopy.Process(processor);
            // An item with no children processes only itself.
            Assert.Equal(new[] { "HorizontalLine" }, processor.Calls);
        }

        [Fact]
        public void InstancesLeaveTheirDefinitionItemsWithTheirOwnParentsAndShareThemInCopies()
        {
            var report = NewReport();
            var detail = report.Sections[0];
            var section = NewPage(report).Sections[0];

            // Making an instance (and copying one) must not take the definition item from its section.
            Assert.All(detail.Children.Cast<Def.ReportItem>(), item => Assert.Same(detail, item.Parent));
            var sectionCopy = (Inst.Section)section.CreateNewEmptyReportItemBasedOn();
            // An empty section copy points at the same definition section but holds no items.
            Assert.Same(detail, sectionCopy.RelatedSection);
            Assert.Empty(sectionCopy.Items);
            var tableCopy = (Inst.Table)section.Items[1].CreateNewEmptyReportItemBasedOn();
            // A table copy shares the definition table and starts with no records.
            Assert.Same(((Inst.Table)section.Items[1]).RelatedTabular, tableCopy.RelatedTabular);
            Assert.Empty(tableCopy.Records);
            Assert.Same(detail, detail.Children.OfType<Def.HorizontalLine>().Single().Parent);
        }

        [Fact]
        public void ItemsKeepPixelsAndConvertPointsAndTakeBindingValues()
        {
            var label = NewPage(NewReport()).Sections[0].Items.OfType<Inst.Label>().Single();
            label.HeightInPt = 72;
            // Setting 72 points stores pixels: the height equals 72 pt converted to pixels, and
            // reading points back gives 72 to six decimal places.
            Assert.Equal(new Measure(72, Unit.Points).InPixels, label.HeightInPx, 6);
            Assert.Equal(72, label.HeightInPt, 6);
            // InstanceRect reports the same pixel height.
            Assert.Equal(label.HeightInPx, label.InstanceRect.Height);

            // The binding manager records formatted values on the instance item.
            Inst.ReportItemProperties.GetBindingValues(label, true).Add(new Inst.BindingValue { Name = "Text", Type = "System.Int32", Value = 5 });
            // Reading the values back without the flag returns the value added above, so the list
            // stays on the label.
            Assert.Equal(5, Inst.ReportItemProperties.GetBindingValues(label).Single().Value);
        }
    }
}
