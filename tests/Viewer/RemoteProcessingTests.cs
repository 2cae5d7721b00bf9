/*
 * Integration tests of remote report processing. Each test takes a free loopback port, starts a
 * ReportServer on it, and drives it either through the generated WCF client directly or through
 * the IReportProcessor adapter that RenderingEngineFactory.CreateRemoteEngine creates. NewReport
 * builds the reports; their object data source calls Stock.Load in this assembly, so Stock's
 * static events let a test hold the server in the middle of loading data. Adapter calls run on a
 * UiThread, and their callbacks hand results to the test thread through wait handles that are
 * always waited on with a timeout. Pages and fragments come back as deflate-compressed XML that
 * Inflate unpacks before DataXmlReader reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Synetors.Controls.Reports;
using Synetors.Controls.Reports.ReportProcessorService;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Server;
using Xunit;
using Binding = Synetors.Reports.Binding;
using Page = Synetors.Reports.Instance.Page;
using PaperSize = Synetors.Reports.PaperSize;

namespace Synetors.Tests.Viewer
{
    /// <summary>
    /// Remote processing: the viewer's generated WCF client and its server adapter against the
    /// report server's stand-in, which listens on a free loopback port for each test.
    /// </summary>
    public class RemoteProcessingTests
    {
        /// <summary>
        /// The row type Load returns; the label reads Name through "=Fields.Name".
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// The server finds this type by name through the report's object data source, not through
        /// a direct reference.
        /// </summary>
        public class Stock
        {
            // While Open is reset, Load holds the report server's engine thread, which serves one
            // request after another.
            public static readonly ManualResetEvent Loading = new ManualResetEvent(false);
            public static readonly ManualResetEvent Open = new ManualResetEvent(true);

            public List<Item> Load(int count)
            {
                // The test waits on Loading to know the engine has reached the data source; Open
                // then holds the engine for at most 30 seconds.
                Loading.Set();
                Open.WaitOne(30000);
                // The items are named "Item 1" to "Item count", so at 46 a page, page 2 begins
                // with "Item 47".
                return Enumerable.Range(1, count).Select(i => new Item { Name = "Item " + i }).ToList();
            }
        }

        private static Measure Cm(double value)
        {
            return new Measure(value, Unit.Centimeters);
        }

        /// <summary>
        /// A report of the given number of items from the test assembly's Stock, 46 to a page.
        /// </summary>
        private static Report NewReport(string detailExpression, int items)
        {
            // The name "Stock" matches the file Stock.igr that ReportFolder writes and the name
            // the tests read back; DataSourceName ties the report to the "Items" source below.
            var report = new Report { Name = "Stock", DataSourceName = "Items" };
            report.PageSettings.PaperSize = new PaperSize { Name = "A4", Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin = new Margin { Left = Cm(1), Top = Cm(1), Right = Cm(1), Bottom = Cm(1) };
            report.DesignTimeSettings.DesignSurfaceWidth = Cm(21);
            // The type name is qualified with the Synetors.Tests assembly, and each test passes
            // that assembly to its ReportServer.
            report.DataSources.Add(new ObjectDataSource { Name = "Items", InvocationType = typeof(Stock).FullName + ", Synetors.Tests", InvocationMethod = typeof(Stock).FullName + "::Load(System.Int32)" });
            ((ObjectDataSource)report.DataSources.Single()).Parameters.Add(new DataSourceParameter { Name = "count", Type = "System.Int32", Value = "=\"" + items + "\"" });
            // A 0.6 cm detail on A4 with 1 cm margins gives 46 rows a page: 27.7 cm of height /
            // 0.6 = 46.2.
            report.AddSection(typeof(DetailSection), Cm(0.6), Cm(15), 0, null);
            var label = new Label { Width = Cm(5), Height = Cm(0.6) };
            label.Bindings.Add(new Binding { Target = "Text", Source = detailExpression });
            report.Sections.OfType<DetailSection>().Single().Children.Add(label);
            // The server evaluates the valid value "=1+1" and the label "=\"Two\""; the first test
            // reads back the label "Two", and Values passes "2".
            var size = new Synetors.Reports.Parameter { Name = "Size", DisplayName = "Size", DataType = typeof(int), ValidValues = new ValidParameterValues() };
            size.ValidValues.ParameterValues.Add(new ValidParameterValue { Value = new UntypedValue("=1+1"), Label = "=\"Two\"" });
            report.Parameters.Add(size);
            return report;
        }

        private static PageSettingsData PageData()
        {
            // These are the report's own page size and margins, in pixels.
            return new PageSettingsData { Width = Cm(21).InPixels, Height = Cm(29.7).InPixels, LeftMargin = Cm(1).InPixels, TopMargin = Cm(1).InPixels, RightMargin = Cm(1).InPixels, BottomMargin = Cm(1).InPixels };
        }

        private static Uri FreeLoopbackAddress()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so the
            // ReportServer can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new Uri("http://127.0.0.1:" + port + "/ReportService.svc");
        }

        /// <summary>
        /// The data is raw deflate, which DeflateStream reads directly.
        /// </summary>
        private static byte[] Inflate(byte[] data)
        {
            using (var result = new MemoryStream())
            {
                using (var inflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                {
                    inflate.CopyTo(result);
                }

                return result.ToArray();
            }
        }

        [Fact]
        public void TheGeneratedClientCreatesASessionProcessesAndReadsPagesTheCountParametersAndFragments()
        {
            var address = FreeLoopbackAddress();
            using (new ReportServer(address, Path.GetTempPath(), typeof(Stock).Assembly))
            {
                // The limit is raised to int.MaxValue so that large page replies are not rejected
                // by WCF's default message size limit.
                var binding = new CustomBinding(new BinaryMessageEncodingBindingElement(), new HttpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue });
                IReportProcessorService service = new ReportProcessorServiceClient(binding, new EndpointAddress(address));
                // The report travels inside the request as XML, so this server is only given the
                // temp path as its folder.
                var source = new ModelReportSource(DataXmlWriter.SaveToString(NewReport("=Fields.Name", 100)));

                // Every Begin call here passes no callback, and the matching End call blocks until
                // the reply arrives.
                var parameter = service.EndGetParametersValues(service.BeginGetParametersValues(source, null, null, null)).Single();
                Assert.Equal("Size", parameter.Name);
                Assert.Equal(typeof(int), parameter.ParameterType);
                Assert.Equal("Two", parameter.AvailableValues.Single().Label);

                var session = service.EndCreateSessionForReport(service.BeginCreateSessionForReport(source, new Dictionary<string, string> { { "systemDpi", "96" } }, null, null));
                var definition = DataXmlReader.LoadFromString<Report>(session.ReportDefinition);
                Assert.Equal("Stock", definition.Name);

                // 100 items at 46 a page make 46 + 46 + 8, so the reply is 3 pages.
                int pages = service.EndProcessReport(service.BeginProcessReport(session.Token, new Dictionary<string, string> { { "Size", "2" } }, PageData(), null, null));
                Assert.Equal(3, pages);
                Assert.True(service.EndHasEndedProcessing(service.BeginHasEndedProcessing(session.Token, null, null)));
                Assert.Equal(pages, service.EndPageCount(service.BeginPageCount(session.Token, null, null)));

                var range = service.EndGetPageRange(service.BeginGetPageRange(session.Token, "2-3", null, null));
                // The pages are read with the report definition as an external document.
                var settings = new DataXmlReaderSettings { ExternalDocuments = new[] { new DataDocument(definition) } };
                var read = range.Pages.Select(p => DataXmlReader.LoadFromString<Page>(Encoding.UTF8.GetString(Inflate(p)), settings)).ToList();
                Assert.Equal(new[] { 2, 3 }, read.Select(p => p.PageNumber));
                // Page 1 holds items 1-46, so page 2 begins with "Item 47".
                Assert.Contains("Item 47", DataXmlWriter.SaveToString(read[0]));

                var fragments = service.EndGetFragments(service.BeginGetFragments(session.Token, null, null));
                Assert.NotEmpty(fragments.Fragments);
                // The last item, "Item 100", must appear in the concatenated fragments.
                Assert.Contains("\"Item 100\"", string.Concat(fragments.Fragments.Select(f => Encoding.UTF8.GetString(Inflate(f)))));
            }
        }

        /// <summary>
        /// A UI thread as the viewer has in Silverlight: a dispatcher loop, whose synchronization
        /// context brings the service client's replies back to it (Mono has no
        /// DispatcherSynchronizationContext, and its Dispatcher.Invoke from another thread does
        /// not return).
        /// </summary>
        private sealed class UiThread : SynchronizationContext, IDisposable
        {
            /// <summary>
            /// The dispatcher of the loop thread, to which Post queues work.
            /// </summary>
            private readonly Dispatcher _dispatcher;

            public UiThread()
            {
                var ready = new ManualResetEvent(false);
                // The thread makes this object its context, then reads CurrentDispatcher to create
                // its dispatcher before it signals ready, so that FromThread below finds one.
                var thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    _ = Dispatcher.CurrentDispatcher;
                    ready.Set();
                    Dispatcher.Run();
                }) { IsBackground = true };
                thread.Start();
                // Without this wait, FromThread could run before the dispatcher exists.
                ready.WaitOne();
                _dispatcher = Dispatcher.FromThread(thread);
            }

            public override void Post(SendOrPostCallback callback, object state)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => callback(state)));
            }

            /// <summary>
            /// Returns this instance, so every copy a client takes still posts to the same loop.
            /// </summary>
            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            /// <summary>
            /// Runs the action on the loop and blocks the calling thread for up to 30 seconds,
            /// rethrowing any exception wrapped. Calling it from the loop thread itself would block
            /// the loop that must run the action.
            /// </summary>
            public void Invoke(Action action)
            {
                Exception error = null;
                var done = new ManualResetEvent(false);
                this.Post(_ =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                }, null);
                Assert.True(done.WaitOne(30000));
                if (error != null)
                {
                    throw new InvalidOperationException("On the UI thread", error);
                }
            }

            public void Dispose()
            {
                // Shutdown is queued rather than run, so it runs on the loop thread after work
                // posted before it.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)_dispatcher.InvokeShutdown);
            }
        }

        private static AsyncReportProcessorAction<T> Callback<T>(Action<T> result, Action<Exception> error = null)
        {
            // Without an error handler, errors are ignored.
            return new AsyncReportProcessorAction<T> { Result = result, AsyncError = error ?? (e => { }) };
        }

        /// <summary>
        /// A page asked for on the UI thread; whether it came at once, from the adapter's cache.
        /// </summary>
        private static Page GetPage(UiThread ui, IReportProcessor adapter, int number, out bool atOnce)
        {
            // answered is read on the UI thread right after GetPage returns, so it is true only if
            // the callback ran during that call.
            Page page = null;
            Exception error = null;
            bool answered = false;
            var done = new ManualResetEvent(false);
            ui.Invoke(() =>
            {
                adapter.GetPage(number, Callback<Page>(p => { page = p; done.Set(); }, e => { error = e; done.Set(); }));
                answered = page != null;
            });
            // The callback can come later and on another thread, so the test thread waits for it.
            Assert.True(done.WaitOne(30000));
            Assert.Null(error);
            atOnce = answered;
            return page;
        }

        private static string ReportFolder(Report report)
        {
            // A random temp folder with the report saved as Stock.igr, the relative name that
            // Remote asks the server for.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Stock.igr"), DataXmlWriter.SaveToString(report));
            return folder;
        }

        private static IReportProcessor Remote(Uri address)
        {
            return new RenderingEngineFactory().CreateRemoteEngine(new UriReportSource(new Uri("Stock.igr", UriKind.Relative)), address);
        }

        private static Dictionary<string, string> Values()
        {
            return new Dictionary<string, string> { { "Size", "2" } };
        }

        /// <remarks>
        /// While the server processes, the adapter polls the page count on a DispatcherTimer that it
        /// starts where the session's reply comes in: the UI thread, where Silverlight's and .NET's
        /// generated clients raise their completed events. Mono's ClientBase raises them on the
        /// thread of the reply, whose dispatcher no loop serves, so the timer never ticks here: the
        /// final count comes with the processing's reply.
        /// </remarks>
        [Fact]
        public void TheAdapterProcessesOnTheServerAndReadsPagesThroughItsCacheAndPrefetchWindow()
        {
            // 1000 items at 46 a page: 21 × 46 = 966, plus 34 on a last page, for 22 pages.
            var address = FreeLoopbackAddress();
            using (var server = new ReportServer(address, ReportFolder(NewReport("=Fields.Name", 1000)), typeof(Stock).Assembly))
            using (var ui = new UiThread())
            {
                IReportProcessor adapter = null;
                var available = new List<int>();
                int pageCount = 0;
                var processed = new ManualResetEvent(false);
                ui.Invoke(() =>
                {
                    adapter = Remote(address);
                    adapter.PageAvailable += (s, e) => available.Add(e.PageNumber);
                    adapter.ProcessReport(Values(), PageData(), Callback<int>(n => { pageCount = n; processed.Set(); }));
                });
                Assert.True(processed.WaitOne(60000));
                Assert.Equal(22, pageCount);
                // Only the final page count is announced.
                Assert.Equal(new[] { 22 }, available);
                Assert.True(adapter.HasEndedProcessing());
                Assert.Equal("Stock", adapter.ReportDefinition.Name);

                // Mono's client fills its serializers' cache on an operation's first call with no
                // lock, so the first range is asked for alone.
                var first = new ManualResetEvent(false);
                ui.Invoke(() => adapter.GetPageRange("21-22", Callback<IEnumerable<Page>>(p => first.Set())));
                Assert.True(first.WaitOne(30000));

                // Page 15 (in the window 11-19) and, before its reply, pages 1-2, while another
                // session holds the server in its data source: each reply goes to its own caller.
                Stock.Open.Reset();
                Stock.Loading.Reset();
                ui.Invoke(() => Remote(address).ProcessReport(Values(), PageData(), Callback<int>(n => { })));
                Assert.True(Stock.Loading.WaitOne(30000));
                Page fifteen = null;
                List<Page> range = null;
                int replies = 0;
                var answered = new ManualResetEvent(false);
                ui.Invoke(() =>
                {
                    // The callbacks can run on different threads, so the replies are counted with
                    // Interlocked and answered is set on the second one.
                    adapter.GetPage(15, Callback<Page>(p => { fifteen = p; if (Interlocked.Increment(ref replies) == 2) answered.Set(); }));
                    adapter.GetPageRange("1-2", Callback<IEnumerable<Page>>(p => { range = p.ToList(); if (Interlocked.Increment(ref replies) == 2) answered.Set(); }));
                });
                // Releasing Open lets the other session finish, and the server then serves the
                // waiting requests.
                Stock.Open.Set();
                Assert.True(answered.WaitOne(30000));
                Assert.Equal(15, fifteen?.PageNumber);
                Assert.Equal(new[] { 1, 2 }, range.Select(p => p.PageNumber));

                // Page 5 comes in the window 1-9: page 9 is then read from the cache at once,
                // page 10 from the server again.
                bool atOnce;
                Assert.Equal(5, GetPage(ui, adapter, 5, out atOnce).PageNumber);
                Assert.False(atOnce);
                var nine = GetPage(ui, adapter, 9, out atOnce);
                Assert.True(atOnce);
                // Pages 1-8 hold 8 × 46 = 368 items, so page 9 begins with "Item 369".
                Assert.Contains("Item 369", DataXmlWriter.SaveToString(nine));
                Assert.Equal(10, GetPage(ui, adapter, 10, out atOnce).PageNumber);
                Assert.False(atOnce);

                // Asked for again at once, page 10 is read from the server anew and comes back.
                Assert.Equal(10, GetPage(ui, adapter, 10, out atOnce).PageNumber);
                Assert.False(atOnce);

                // Repaginated again while the first repagination's page count timer runs: both
                // timers stop at the end, so none polls the server that is gone after it.
                Exception polled = null;
                // One signal for each of the two Repaginate callbacks.
                var repaginated = new CountdownEvent(2);
                ui.Invoke(() =>
                {
                    // A timer still polling after the server is gone would report its error
                    // through this event.
                    adapter.CancelProcessingCompleted += (s, e) => polled = e.Error;
                    adapter.Repaginate(PageData(), Callback<int>(n => repaginated.Signal()));
                    adapter.Repaginate(PageData(), Callback<int>(n => repaginated.Signal()));
                });
                Assert.True(repaginated.Wait(30000));
                server.Dispose();
                // Leaves time for any timer still running to tick against the disposed server.
                Thread.Sleep(3000);
                Assert.Null(polled);
            }
        }

        [Fact]
        public void TheAdapterCancelsBeforeItsSessionExistsAndWhileTheServerProcesses()
        {
            var address = FreeLoopbackAddress();
            using (new ReportServer(address, ReportFolder(NewReport("=Fields.Name", 500)), typeof(Stock).Assembly))
            using (var ui = new UiThread())
            {
                // Before the session exists, the cancel waits for it and then ends it on the server,
                // which never processes.
                bool started = false, processed = false, result = false;
                // started, processed and result are captured from the UI thread and checked once
                // canceled is set.
                var canceled = new ManualResetEvent(false);
                ui.Invoke(() =>
                {
                    var adapter = Remote(address);
                    adapter.ProcessReportStarted += (s, e) => started = true;
                    adapter.ProcessReport(Values(), PageData(), Callback<int>(n => processed = true));
                    // Called in the same UI action as ProcessReport, so the cancel is made before
                    // the session's reply can be handled.
                    adapter.CancelProcessing(true, Callback<bool>(r => { result = r; canceled.Set(); }));
                });
                Assert.True(canceled.WaitOne(30000));
                Assert.True(result);
                Assert.False(started);
                // Neither ProcessReportStarted nor the page count callback may have run.
                Assert.False(processed);

                // Once it exists, the cancel goes to the server while it processes.
                IReportProcessor second = null;
                var running = new ManualResetEvent(false);
                // The handle and flag are reused for the second adapter.
                canceled.Reset();
                result = false;
                ui.Invoke(() =>
                {
                    second = Remote(address);
                    second.ProcessReportStarted += (s, e) => running.Set();
                    second.ProcessReport(Values(), PageData(), Callback<int>(n => processed = true));
                });
                // ProcessReportStarted has been raised, so the cancel is sent while the server
                // processes.
                Assert.True(running.WaitOne(30000));
                ui.Invoke(() => second.CancelProcessing(true, Callback<bool>(r => { result = r; canceled.Set(); })));
                Assert.True(canceled.WaitOne(30000));
                Assert.True(result);
                // The cancel succeeds, and the page count callback never runs.
                Assert.False(processed);
            }
        }

        /// <summary>
        /// Only the error callback matters; the exception the adapter reports is returned.
        /// </summary>
        private static Exception ProcessingError(UiThread ui, Uri address)
        {
            Exception error = null;
            var failed = new ManualResetEvent(false);
            ui.Invoke(() => Remote(address).ProcessReport(Values(), PageData(), Callback<int>(n => { }, e => { error = e; failed.Set(); })));
            Assert.True(failed.WaitOne(30000));
            return error;
        }

        [Fact]
        public void AServerFaultAndAnUnreachableServerComeBackAsTheirExceptions()
        {
            var address = FreeLoopbackAddress();
            using (var ui = new UiThread())
            {
                // No server listens at the address yet, so the adapter reports a
                // ReportServerException with the invalid endpoint message.
                var unreachable = Assert.IsType<ReportServerException>(ProcessingError(ui, address));
                Assert.Equal(Synetors.Controls.Reports.SR.InvalidEndpointErrorMsg, unreachable.Message);

                // "=Fields.Name +" is an unfinished expression, which the server fails to parse.
                using (new ReportServer(address, ReportFolder(NewReport("=Fields.Name +", 10)), typeof(Stock).Assembly))
                {
                    var fault = Assert.IsType<EngineException>(ProcessingError(ui, address));
                    // The parse error sits among the child errors, which can be null for some
                    // errors.
                    Assert.Contains(fault.Errors.SelectMany(e => e.ChildErrors ?? Enumerable.Empty<EngineError>()), e => e is ParseExpressionEngineError);
                    Assert.Contains("ValidationException", fault.Detail);
                }
            }
        }
    }
}
