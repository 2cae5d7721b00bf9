/*
 * Adapts an asynchronous report-processor web service client to the viewer's report processor and
 * exporter interfaces. Each public request stores the caller's callback in a field and issues an
 * Async service call with the session token. The matching Completed handler maps any error through
 * CreateReportServerCustomException and reports to that callback. Processing runs in stages:
 * ProcessReport first creates a server session, and only the session reply loads the report
 * definition, starts server processing and starts a one-second timer that polls the page count and
 * raises PageAvailable. Pages are fetched in prefetched ranges, decompressed, deserialized against
 * the report definition and kept in a page cache shared with the cancellation, repagination and
 * completion handlers. GetPage, GetPageRange, PageCount, GetFragments and HasEndedProcessing
 * return without calling back until the session reply has set the report data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Windows;
using System.IO.Compression;
using Synetors.Controls.Reports.ReportProcessorService;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Models.Presentation;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Controls;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Pagination;
using Synetors.Reports.Instance;
using Synetors.Reports.Server;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Holds one server session per instance. The token in _reportData identifies it in every call
    /// after session creation, and the service client is created and its Completed events attached
    /// once, in the constructor.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "To be reviewed")]
    internal sealed class ReportProcessorServerAdapter : IReportProcessor, IReportExporter, IDisposable
    {
        #region Nested Types

        /// <summary>
        /// Inclusive page span sent to the server as a text range. Size counts both ends, so From 6
        /// and To 14 gives 9.
        /// </summary>
        private struct Range
        {
            // From is 1 based.

            public int From;
            public int To;

            public int Size
            {
                get
                {
                    return this.To - this.From + 1;
                }
            }

            /// <summary>
            /// Formats the span as From-To with invariant digits, for example 6-14. This is the
            /// string GetPage passes to GetPageRangeAsync.
            /// </summary>
            public string ToString()
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}-{1}",
                    this.From,
                    this.To);
            }
        }

        #endregion Nested Types

        #region Constants

        // The range that should be prefetched from the report server.
        private const int PrefetchingRangeSize = 7;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Identifies the report to the server; it is sent with session creation and with
        /// parameter-value queries.
        /// </summary>
        private readonly ReportSource _reportSource;
        /// <summary>
        /// Passed to the server as the invariant-culture systemDpi setting when a session is
        /// created.
        /// </summary>
        private readonly double _systemDpi;

        // Page numbers are 1 based.
        private readonly Cache<int, Page> _cache;

        // The requested page ranges (from the report server) by the viewer.
        private readonly IList<Range> _requestedRanges = new List<Range>();

        /// <summary>
        /// Guards the handoff between CancelProcessing and the session reply. Whichever takes the
        /// lock second sees either _reportData or _isCanceled set, so a cancel issued before the
        /// session exists is still sent once the token arrives.
        /// </summary>
        private readonly object _isCancelLock = new object();
        /// <summary>
        /// Guards _lastRequestedPage and _lastReturnedPage, together with the cache writes made
        /// alongside them in GetPage's reply.
        /// </summary>
        private readonly object _synclock = new object();

        /// <summary>
        /// Loaded from the session reply's XML. Page and fragment deserialization pass it as an
        /// external document, so it must be set before their replies are handled.
        /// </summary>
        private Report _reportDefinition;
        /// <summary>
        /// Null until the session reply arrives. Its Token is sent with every later service call,
        /// and its null state is what makes requests return early.
        /// </summary>
        private ReportData _reportData;

        #region Callbacks

        /// <summary>
        /// Each callback field holds only the latest caller's callback. A second request of the
        /// same kind made before the first reply replaces it, and both replies then go to the
        /// second callback.
        /// </summary>
        private IAsyncReportProcessorAction<IEnumerable<Fragment>> _getFragmentsCallback;
        private IAsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>> _getParametersValuesCallback;
        private IAsyncReportProcessorAction<int> _processReportCallback;
        private IAsyncReportProcessorAction<int> _repaginateCallback;
        private IAsyncReportProcessorAction<int> _pageCountCallback;
        private IAsyncReportProcessorAction<bool> _hasEndedProcessingCallback;
        private IAsyncReportProcessorAction<bool> _cancelProcessingCallback;

        #endregion Callbacks

        /// <summary>
        /// The page the viewer asked for most recently. Only a reply that contains this page
        /// reaches GetPage's callback.
        /// </summary>
        private int _lastRequestedPage;
        /// <summary>
        /// The page last handed to a GetPage callback, or 0 when no page counts as returned.
        /// Comparing it with _lastRequestedPage stops the same page from being delivered twice.
        /// </summary>
        private int _lastReturnedPage;
        private bool _disposed;
        /// <summary>
        /// False from ProcessReport or Repaginate until the matching Completed handler runs,
        /// whether that reply succeeded or failed.
        /// </summary>
        private bool _processingCompleted;
        /// <summary>
        /// Set when CancelProcessing runs before the session exists. The session reply reads it and
        /// then cancels instead of processing.
        /// </summary>
        private bool _isCanceled;

        /// <summary>
        /// Created once in ConfigureReportsServer; every reply arrives through its Completed
        /// events, wired in AttachServerEvents.
        /// </summary>
        private ReportProcessorServiceClient _service;
        /// <summary>
        /// Holds the ProcessReport argument only when it is a Dictionary; the as cast yields null
        /// for any other IDictionary implementation.
        /// </summary>
        private Dictionary<string, string> _selectedParameterValues;
        /// <summary>
        /// Non-null while page-count polling runs. It is created by the session reply or by
        /// Repaginate, and cleared by StopGetPageCountTimer.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _getPageCountDispatcherTimer;
        /// <summary>
        /// Kept from ProcessReport until the session reply forwards it to ProcessReportAsync.
        /// </summary>
        private PageSettingsData _pageSettingsData;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised with a null sender after the session reply has issued the processing request.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> ProcessReportStarted;

        /// <summary>
        /// Raised on successful completion of both processing and repagination, after PageAvailable
        /// and before the callback.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> ProcessReportCompleted;

        /// <summary>
        /// Raised by the page-count polling callback when a count request fails, carrying that
        /// error.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> CancelProcessingCompleted;

        /// <summary>
        /// Raised only after a successful repagination, right after ProcessReportCompleted.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> RepaginationCompleted;

        /// <summary>
        /// Carries the current page count. It is raised while polling, as long as processing is
        /// incomplete, and once more on successful completion.
        /// </summary>
        public event EventHandler<PageAvailableEventArgs> PageAvailable;

        #endregion Events

        #region Methods
        #region Constructors and Destructor

        /// <summary>
        /// Builds the client and wires its events before any public method can issue a call, so the
        /// first reply finds its handler. The ClientHttp registration makes later requests to this
        /// server go through the client networking stack.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Work in progress.")]
        public ReportProcessorServerAdapter(
            ReportSource reportSource,
            Uri reportServerUrl,
            double systemDpi)
        {
            _reportSource = reportSource;
            _systemDpi = systemDpi;
            _cache = new Cache<int, Page>(new TimeSpan(-1), 50);

            // Must run first, because AttachServerEvents subscribes to the client this call
            // creates.
            ConfigureReportsServer(reportServerUrl);

            AttachServerEvents(true);
            RegisterServerUriInClientHttp(reportServerUrl);
        }

        #endregion Constructors and Destructor

        #region Public

        /// <summary>
        /// Maps a service failure to the viewer's exception types. An unreachable endpoint and any
        /// unrecognized exception both become a ReportServerException with a fixed message. A
        /// server fault keeps its message in an EngineException.
        /// </summary>
        public static EngineException CreateReportServerCustomException(Exception ex)
        {
            EndpointNotFoundException endpointNotFoundEx;
            FaultException<ReportProcessorServiceErrorData> faultEx;

            if ((endpointNotFoundEx = ex as EndpointNotFoundException) != null)
            {
                // Problem to connect to the report server
                return new ReportServerException(SR.InvalidEndpointErrorMsg);
            }
            else if ((faultEx = ex as FaultException<ReportProcessorServiceErrorData>) != null)
            {
                // Error on the report server
                var engineEx = new EngineException(faultEx.Message);
                // Copies the fault detail's engine error list and detail text onto the returned
                // exception.
                engineEx.AddErrorRange(faultEx.Detail.EngineErrorsList);
                engineEx.Detail = faultEx.Detail.Detail;
                return engineEx;
            }
            else
            {
                return new ReportServerException(SR.ServerConnectionErrorMsg);
            }
        }

        #endregion Public
        #region IReportProcessor implementation

        /// <summary>
        /// Releases the page cache through Dispose(bool), which ignores repeated calls.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Report Definition

        public Report ReportDefinition
        {
            get
            {
                return _reportDefinition;
            }
        }

        #endregion Report Definition

        #region Process

        /// <summary>
        /// Starts processing in two round trips. This call only clears cached pages, resets
        /// completion, stores the callback, page settings and parameter values, then requests a
        /// session. ServiceCreateSessionForReportCompleted issues the actual processing request
        /// with the stored values.
        /// </summary>
        public void ProcessReport(
            IDictionary<string, string> selectedParameterValues,
            PageSettingsData pageSettingsData,
            IAsyncReportProcessorAction<int> callback)
        {
            Synetors.Reports.DataContract.NotNull(callback, "callback");

            // Drops pages of an earlier run and resets _lastReturnedPage, so no old page is served
            // from cache for the new run.
            this.RemoveAllPagesFromCache();
            _processingCompleted = false;
            _processReportCallback = callback;
            _pageSettingsData = pageSettingsData;

            // The DPI travels as a string because the session settings are a string dictionary.
            // Invariant culture keeps the decimal point independent of the client locale.
            var systemSettings = new Dictionary<string, string>
            {
                {"systemDpi", _systemDpi.ToString(CultureInfo.InvariantCulture)}
            };

            _selectedParameterValues = selectedParameterValues as Dictionary<string, string>;

            _service.CreateSessionForReportAsync(_reportSource, systemSettings);
        }

        #endregion Process

        /// <summary>
        /// Throws for every call; processing in this adapter works only through the overload that
        /// takes a callback.
        /// </summary>
        public void ProcessReport(IDictionary<string, string> parameters, PageSettingsData pageSettingsData)
        {
            throw new NotSupportedException();
        }

        #region Cancel

        /// <summary>
        /// Cancels in one of two ways. Before the session reply exists, it only marks _isCanceled
        /// and returns, leaving the server cancel to ServiceCreateSessionForReportCompleted.
        /// Afterwards, it stops polling, detaches every reply handler except cancel, and sends the
        /// cancel with the token.
        /// </summary>
        public void CancelProcessing(bool cleanReportResources, IAsyncReportProcessorAction<bool> callback)
        {
            Synetors.Reports.DataContract.NotNull(callback, "callback");

            _cancelProcessingCallback = callback;

            // Clear the cache.
            _cache.Reset();

            lock (_isCancelLock)
            {
                if (_reportData == null)
                {
                    _isCanceled = true;
                    return;
                }
            }

            StopGetPageCountTimer();
            // Passing false keeps CancelCompleted attached so ServiceCancelCompleted still
            // receives this reply. That handler then detaches it too, leaving no reply handled
            // after a cancel.
            DetachServerEvents(false);

            _service.CancelAsync(_reportData.Token, cleanReportResources);
        }

        #endregion Cancel

        #region HasEnded...

        /// <summary>
        /// Answers from the local flag when processing is known to be complete, and otherwise asks
        /// the server. Before a session exists it returns without calling back.
        /// </summary>
        public void HasEndedProcessing(IAsyncReportProcessorAction<bool> callback)
        {
            Synetors.Reports.DataContract.NotNull(callback, "callback");

            if (_reportData == null)
            {
                return;
            }

            _hasEndedProcessingCallback = callback;

            if (_processingCompleted)
            {
                _hasEndedProcessingCallback.Result(_processingCompleted);
                return;
            }

            _service.HasEndedProcessingAsync(_reportData.Token);
        }

        /// <summary>
        /// Reports only the local flag, which the processing and repagination Completed handlers
        /// set.
        /// </summary>
        public bool HasEndedProcessing()
        {
            return _processingCompleted;
        }

        /// <summary>
        /// Uses the same flag as HasEndedProcessing: Repaginate resets it and
        /// ServiceRepaginateCompleted sets it.
        /// </summary>
        public bool HasEndedRepaginating()
        {
            return _processingCompleted;
        }

        public void HasEndedCancelProcessing(IAsyncReportProcessorAction<bool> callback)
        {
            throw new NotImplementedException();
        }

        #endregion HasEnded...

        #region Page

        /// <summary>
        /// Delivers a page from cache when possible; otherwise it requests a prefetch range around
        /// the page, unless an in-flight range already covers it. The callback fires at most once
        /// per reply, and only if the page is still the latest requested. Asking for page 5 and
        /// then 20 before 5's range returns caches 5's pages but calls only 20's callback, once
        /// 20's own range arrives.
        /// </summary>
        public void GetPage(int pageNumber, IAsyncReportProcessorAction<Page> callback)
        {
            Page resultPage;
            Range range;

            Synetors.Reports.DataContract.NotNull(callback, "callback");

            if (_reportData == null)
            {
                return;
            }

            resultPage = null;
            // Locking is needed because the _lastRequestedPage and _lastReturnedPage are changed from different threads.
            lock (_synclock)
            {
                _lastRequestedPage = pageNumber;

                // A page already returned is not returned again from cache when requested twice in
                // a row. The code falls through and then only issues a server request if no
                // in-flight range covers it; the page no longer counts as returned, so that the
                // server's reply reaches the callback.
                if (_lastRequestedPage != _lastReturnedPage)
                {
                    if (_cache.TryGet(pageNumber, out resultPage))
                    {
                        _lastReturnedPage = _lastRequestedPage;
                    }
                }
                else
                {
                    _lastReturnedPage = 0;
                }
            }

            if (resultPage != null)
            {
                callback.Result(resultPage);
                return;
            }

            // Computed before the in-flight check, which then tests only the requested page
            // itself, not the whole new range.
            range = this.ComputePrefetchingRange(pageNumber);

            // Check if a previous request covers the desired page range.
            lock (_requestedRanges)
            {
                // A covering request already in flight delivers this page through its own reply,
                // because that reply matches on _lastRequestedPage. The page then goes to the
                // callback of the request that started that range, and this call just returns.
                if (_requestedRanges.Any(r => r.From <= pageNumber && pageNumber <= r.To))
                {
                    return;
                }

                // Registered before the service call, so a request for a neighbouring page issued
                // before the reply sees it as covered.
                _requestedRanges.Add(range);
            }

            #region Callback

            // The callback goes with the request as its user state, so that the reply reaches it.
            var getPageRangeCallback = new AsyncReportProcessorAction<IEnumerable<Page>>
            {
                Result = delegate(IEnumerable<Page> pages)
                {
                    Page requestedPage = null;
                    lock (_requestedRanges)
                    {
                        // The range is removed on both success and error, so a later request for
                        // these pages can go to the server again.
                        _requestedRanges.Remove(range);
                    }

                    // Store pages in cache for better performance.
                    lock (_synclock)
                    {
                        foreach (var page in pages)
                        {
                            // Every page of the reply is cached, including neighbours fetched only
                            // for prefetching.
                            _cache.Set(page.PageNumber, page);

                            // The page goes to the callback only if it is still the latest request
                            // and not yet returned. Marking it returned under the same lock stops
                            // a cache hit in a concurrent GetPage from delivering it a second
                            // time.
                            if (page.PageNumber == _lastRequestedPage &&
                                _lastRequestedPage != _lastReturnedPage)
                            {
                                _lastReturnedPage = _lastRequestedPage;
                                requestedPage = page;
                            }
                        }
                    }

                    if (requestedPage != null)
                    {
                        // Invoked after the lock is released, so the viewer's callback runs
                        // without _synclock held.
                        callback.Result(requestedPage);
                    }
                },
                AsyncError = delegate(Exception ex)
                {
                    lock (_requestedRanges)
                    {
                        _requestedRanges.Remove(range);
                    }

                    callback.AsyncError(ex);
                }
            };

            #endregion Callback

            // The callback object travels as user state. ServiceGetPageRangeCompleted casts it
            // back, and ServiceGetPageRangeCompletedHelper fills it with deserialized pages.
            _service.GetPageRangeAsync(_reportData.Token, range.ToString(), getPageRangeCallback);
        }

        /// <summary>
        /// Compute a page range that should be prefetched from the report server.
        /// </summary>
        /// <param name="pageNumber">The requested page number.</param>
        private Range ComputePrefetchingRange(int pageNumber)
        {
            // Grows the range one page back and one page forward per pass; each direction stops
            // for good at page 1 or at the first cached page. Passes continue while Size is at
            // most 7. With nothing cached, page 10 gives 9-11, 8-12, 7-13, then 6-14 of size 9.
            // Page 1 gives 1-8, since backward extension stops at once.
            var range = new Range { From = pageNumber, To = pageNumber };

            var recomputeForward = true;
            var recomputeBackward = true;

            while ((recomputeForward || recomputeBackward) && range.Size <= PrefetchingRangeSize)
            {
                // Compute the new ForwardPosition and BackwardPosition.
                var backwardPosition = range.From - 1;
                this.TryToExtendRange(backwardPosition, x => range.From = x, ref recomputeBackward);
                var forwardPosition = range.To + 1;
                this.TryToExtendRange(forwardPosition, x => range.To = x, ref recomputeForward);
            }

            return range;
        }

        /// <summary>
        /// Moves one end of the range to position through action, unless this direction has already
        /// stopped, the position is below 1, or the page there is cached. In any of those cases it
        /// clears recompute, so that direction never resumes within this computation.
        /// </summary>
        private void TryToExtendRange(int position, Action<int> action, ref bool recompute)
        {
            Page page;
            if (recompute && position >= 1 && !_cache.TryGet(position, out page))
            {
                action(position);

                return;
            }

            recompute = false;
        }

        /// <summary>
        /// Requests an arbitrary range string with no cache, prefetch or in-flight tracking. An
        /// invalid range fails through the callback without a server call. The callback itself
        /// travels as user state to ServiceGetPageRangeCompleted.
        /// </summary>
        public void GetPageRange(string range, IAsyncReportProcessorAction<IEnumerable<Page>> callback)
        {
            Synetors.Reports.DataContract.NotNull(callback, "callback");

            if (_reportData == null)
            {
                return;
            }

            // Parse range
            if (!Synetors.Reports.Utilities.ValidatePageRange(range))
            {
                callback.AsyncError(new EngineException(SR.InvalidPageRangeErrorMsg));
                return;
            }

            _service.GetPageRangeAsync(_reportData.Token, range, callback);
        }

        #endregion Page
        #region Cache

        // Called each second when the page count timer fires.
        private void GetPageDispatcherTimerTick(object sender, EventArgs e)
        {
            // Builds a fresh callback on each tick. PageCount stores it in _pageCountCallback,
            // replacing the previous tick's, so a slow reply is reported through the newest
            // callback. PageAvailable is skipped once _processingCompleted is set, because the
            // completion handler raises the final count itself.
            var callback = new AsyncReportProcessorAction<int>
            {
                Result = delegate(int pageCount)
                {
                    // fire PageAvailable event.
                    if (pageCount > 0 && this.PageAvailable != null && !_processingCompleted)
                    {
                        this.PageAvailable(this, new PageAvailableEventArgs(pageCount, null));
                    }
                },
                AsyncError = delegate(Exception ex)
                {
                    // Polling failures are reported through the CancelProcessingCompleted event
                    // with the error; the timer is not stopped here.
                    if (ex != null && this.CancelProcessingCompleted != null)
                    {
                        CancelProcessingCompleted(this, new ReportProcessorEventArgs(ex));
                    }
                }
            };

            this.PageCount(callback);
        }

        /// <summary>
        /// Calling it again after the field has been cleared does nothing.
        /// </summary>
        private void StopGetPageCountTimer()
        {
            if (_getPageCountDispatcherTimer != null)
            {
                try
                {
                    _getPageCountDispatcherTimer.Tick -= GetPageDispatcherTimerTick;

                    _getPageCountDispatcherTimer.Stop();
                    _getPageCountDispatcherTimer = null;
                }
                catch (UnauthorizedAccessException)
                {
                    // Stopping the timer may throw this exception.
                }
            }
        }

        #region PageCount

        /// <summary>
        /// Passes the count, or the mapped error, to whichever callback PageCount stored last; the
        /// stored callback is kept after use.
        /// </summary>
        private void ServicePageCountCompleted(object sender, PageCountCompletedEventArgs e)
        {
            if (_pageCountCallback == null)
            {
                return;
            }

            if (e.Error != null)
            {
                var error = CreateReportServerCustomException(e.Error);
                _pageCountCallback.AsyncError(error);
                return;
            }

            _pageCountCallback.Result(e.Result);
        }

        #endregion PageCount
        #region GetPageRange

        /// <summary>
        /// Reads the target callback from user state rather than from a field. Several range
        /// requests can therefore be in flight, each reaching its own callback.
        /// </summary>
        private void ServiceGetPageRangeCompleted(object sender, GetPageRangeCompletedEventArgs e)
        {
            var getPageRangeCallback = (IAsyncReportProcessorAction<IEnumerable<Page>>)e.UserState;
            if (e.Error != null)
            {
                EngineException engineError = CreateReportServerCustomException(e.Error);
                getPageRangeCallback.AsyncError(engineError);
                return;
            }

            this.ServiceGetPageRangeCompletedHelper(e.Result, getPageRangeCallback);
        }

        /// <summary>
        /// Turns the server's compressed payload into pages. Each page is deflate-decompressed,
        /// decoded as UTF-8 XML and loaded with the report definition as external document, then
        /// its data sources are merged in. Any failure along the way is wrapped in an
        /// EngineException and sent to the same callback.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch generic exception here.")]
        private void ServiceGetPageRangeCompletedHelper(ReportPageRange result, IAsyncReportProcessorAction<IEnumerable<Page>> getPageRangeCallback)
        {
            if (getPageRangeCallback == null)
            {
                return;
            }

            try
            {
                // Supplies the report definition so that references from the page XML into it can
                // resolve. The session reply loads it before processing is requested.
                var reportRefDataDocument = new DataDocument(_reportDefinition);
                var settings = new DataXmlReaderSettings
                {
                    ExternalDocuments = new[] { reportRefDataDocument },
                    ReferenceCollector = null
                };

                UTF8Encoding utf8Encoding = new UTF8Encoding();
                List<Page> pages = new List<Page>();

                // Deserialize the pages.
                foreach (var pageBytes in result.Pages)
                {
                    var unzippedPageBytes = Decompress(pageBytes);

                    // Deserialize the page.
                    var page = DataXmlReader.LoadFromString<Page>(
                        utf8Encoding.GetString(unzippedPageBytes, 0, unzippedPageBytes.Length),
                        settings);

                    // Deserialize the page's report data sources.
                    var serializedReportDataSources = new Dictionary<Guid, byte[]>();
                    // The dictionary is rebuilt for every page from all data sources in the reply.
                    // The Where filter is evaluated lazily during the loop, so when two entries
                    // share an id only the first is decompressed and kept.
                    foreach (var serializedReportDataSource in result.SerializedReportDataSources.Where(
                        serializedReportDataSource =>
                            !serializedReportDataSources.ContainsKey(serializedReportDataSource.ReportDataSourceId)))
                    {
                        serializedReportDataSources.Add(
                            serializedReportDataSource.ReportDataSourceId,
                            Decompress(serializedReportDataSource.ReportDataSource));
                    }

                    // Merge the report data sources of the page.
                    var dataSourceMergeVisitor = new DataSourceMergeVisitor(page, serializedReportDataSources);
                    // The page is handed to the merge visitor together with its decompressed data
                    // sources before it joins the result; a failure here fails the whole range.
                    dataSourceMergeVisitor.VisitEnter();

                    pages.Add(page);
                }

                getPageRangeCallback.Result(pages);
            }
            catch (Exception ex)
            {
                var error = new EngineException(SR.GetPageRangeErrorMsg, ex);
                getPageRangeCallback.AsyncError(error);
            }
        }

        #endregion GetPageRange
        #region GetFragments

        /// <summary>
        /// Deserializes fragments the same way pages are, but with the fragment merge visitor and
        /// the single stored fragments callback. Server errors go to that callback mapped by
        /// CreateReportServerCustomException; deserialization failures are wrapped with the
        /// fragments error message.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch generic exception here.")]
        private void ServiceGetFragmentsCompleted(object sender, GetFragmentsCompletedEventArgs e)
        {
            if (_getFragmentsCallback == null)
            {
                return;
            }

            try
            {
                if (e.Error != null)
                {
                    EngineException error = CreateReportServerCustomException(e.Error);
                    _getFragmentsCallback.AsyncError(error);
                    return;
                }

                var reportRefDataDocument = new DataDocument(_reportDefinition);
                var settings = new DataXmlReaderSettings
                {
                    ExternalDocuments = new[] { reportRefDataDocument },
                    ReferenceCollector = null
                };

                var reportFragments = e.Result;

                UTF8Encoding utf8Encoding = new UTF8Encoding();
                var result = new List<Fragment>();

                // Deserialize the fragments.
                foreach (var fragmentBytes in reportFragments.Fragments)
                {
                    var unzippedFragmentBytes = Decompress(fragmentBytes);

                    // Deserialize the fragment.
                    var fragment = DataXmlReader.LoadFromString<Fragment>(
                        utf8Encoding.GetString(unzippedFragmentBytes, 0, unzippedFragmentBytes.Length),
                        settings);

                    // Deserialize the fragment's report data sources.
                    var serializedReportDataSources = new Dictionary<Guid, byte[]>();
                    foreach (var serializedReportDataSource in reportFragments.SerializedReportDataSources.Where(
                        serializedReportDataSource =>
                            !serializedReportDataSources.ContainsKey(serializedReportDataSource.ReportDataSourceId)))
                    {
                        serializedReportDataSources.Add(
                            serializedReportDataSource.ReportDataSourceId,
                            Decompress(serializedReportDataSource.ReportDataSource));
                    }

                    // Merge the report data sources of the fragment.
                    var dataSourceMergeVisitor = new FragmentDataSourceMergeVisitor(fragment, serializedReportDataSources);
                    dataSourceMergeVisitor.VisitEnter();

                    result.Add(fragment);
                }

                _getFragmentsCallback.Result(result);
            }
            catch (Exception ex)
            {
                var error = new EngineException(SR.GetFragmentsErrorMsg, ex);
                _getFragmentsCallback.AsyncError(error);
            }
        }

        #endregion GetFragments
        #region Repaginate

        /// <summary>
        /// Runs its cleanup before checking the callback, so cache pruning, the timer stop and the
        /// completed flag happen even with no stored callback or a server error. On success it
        /// raises PageAvailable with the final count, then ProcessReportCompleted and
        /// RepaginationCompleted, and calls the callback last.
        /// </summary>
        private void ServiceRepaginateCompleted(object sender, RepaginateCompletedEventArgs e)
        {
            // Drops cached pages still flagged for post-processing, so later GetPage calls fetch
            // them again from the server.
            this.RemoveInvalidPagesFromCache();

            this.StopGetPageCountTimer();

            _processingCompleted = true;

            if (_repaginateCallback == null)
            {
                return;
            }

            if (e.Error != null)
            {
                var error = CreateReportServerCustomException(e.Error);
                _repaginateCallback.AsyncError(error);
                return;
            }

            var pageCount = e.Result;

            // fire PageAvailable event.
            if (pageCount > 0 && this.PageAvailable != null)
            {
                this.PageAvailable(this, new PageAvailableEventArgs(pageCount, null));
            }

            // Fire the ProcessReportCompleted event.
            if (this.ProcessReportCompleted != null)
            {
                this.ProcessReportCompleted(this, new ReportProcessorEventArgs(null));
            }
            if (this.RepaginationCompleted != null)
            {
                this.RepaginationCompleted(this, new ReportProcessorEventArgs(null));
            }

            _repaginateCallback.Result(e.Result);
        }

        /// <summary>
        /// Clears the cache and resets _lastReturnedPage, so the next GetPage for any page misses
        /// the cache and goes to the server.
        /// </summary>
        private void RemoveAllPagesFromCache()
        {
            _cache.Reset();

            lock (_synclock)
            {
                // Reset last returned page
                _lastReturnedPage = 0;
            }
        }

        /// <summary>
        /// Selects pages with any section needing post-processing and removes each one. If a
        /// removed page was the last returned one, _lastReturnedPage drops to 0 so that page no
        /// longer counts as returned.
        /// </summary>
        private void RemoveInvalidPagesFromCache()
        {
            var invalidPages = _cache.Where(page => page.Sections.Any(section => section.RequiresPostProcessing));

            foreach (var page in invalidPages)
            {
                _cache.Remove(page.PageNumber);

                if (page.PageNumber == _lastReturnedPage)
                {
                    lock (_synclock)
                    {
                        // Reset last returned page
                        _lastReturnedPage = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Restarts pagination on the existing session. It clears the cache and the completion
        /// flag, stores the callback, restarts page-count polling and sends the new page settings.
        /// It needs a created session, as it reads _reportData.Token without a null check.
        /// </summary>
        public void Repaginate(PageSettingsData pageSettingsData, IAsyncReportProcessorAction<int> callback)
        {
            Synetors.Reports.DataContract.NotNull(callback, "callback");

            this.RemoveAllPagesFromCache();
            _processingCompleted = false;
            _repaginateCallback = callback;

            // A page count timer still running, such as processing's, stops before the new one.
            this.StopGetPageCountTimer();

            // start query for page count every second.
            _getPageCountDispatcherTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 1)
            };
            _getPageCountDispatcherTimer.Tick += this.GetPageDispatcherTimerTick;
            _getPageCountDispatcherTimer.Start();

            _service.RepaginateAsync(_reportData.Token, pageSettingsData);
        }

        #endregion Repaginate
        #region ProcessReport

        /// <summary>
        /// Processing completion handler with the same cleanup, event and callback order as
        /// ServiceRepaginateCompleted, but it raises no RepaginationCompleted.
        /// </summary>
        private void ServiceProcessReportCompleted(object sender, ProcessReportCompletedEventArgs e)
        {
            this.RemoveInvalidPagesFromCache();

            this.StopGetPageCountTimer();

            _processingCompleted = true;

            if (_processReportCallback == null)
            {
                return;
            }

            if (e.Error != null)
            {
                var error = CreateReportServerCustomException(e.Error);
                _processReportCallback.AsyncError(error);
                return;
            }

            var pageCount = e.Result;

            // fire PageAvailable event.
            if (pageCount > 0 && this.PageAvailable != null)
            {
                this.PageAvailable(this, new PageAvailableEventArgs(pageCount, null));
            }

            // Fire the ProcessReportCompleted event.
            if (this.ProcessReportCompleted != null)
            {
                this.ProcessReportCompleted(this, new ReportProcessorEventArgs(null));
            }

            _processReportCallback.Result(e.Result);
        }

        /// <summary>
        /// Cancel reply handler. It detaches the cancel handler as well, then reports true or the
        /// mapped error to the cancel callback.
        /// </summary>
        private void ServiceCancelCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.DetachServerEvents(true);

            if (_cancelProcessingCallback == null)
            {
                return;
            }

            if (e.Error != null)
            {
                EngineException error = CreateReportServerCustomException(e.Error);
                _cancelProcessingCallback.AsyncError(error);
                return;
            }

            _cancelProcessingCallback.Result(true);
        }

        /// <summary>
        /// Passes a null sender, unlike the other events, which pass this adapter.
        /// </summary>
        private void RaiseProcessReportStartedEvent(Exception error)
        {
            if (this.ProcessReportStarted != null)
            {
                this.ProcessReportStarted(null, new ReportProcessorEventArgs(error));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch generic exception here.")]
        private void ServiceCreateSessionForReportCompleted(object sender, CreateSessionForReportCompletedEventArgs e)
        {
            if (_processReportCallback == null)
            {
                return;
            }

            try
            {
                if (e.Error != null)
                {
                    EngineException error = CreateReportServerCustomException(e.Error);
                    _processReportCallback.AsyncError(error);
                    return;
                }

                lock (_isCancelLock)
                {
                    _reportData = e.Result;
                    if (_isCanceled)
                    {
                        // If the processing was canceled before the session was created, cleanup the report resources.
                        _service.CancelAsync(_reportData.Token, true);
                        return;
                    }
                }

                _reportDefinition = DataXmlReader.LoadFromString<Report>(_reportData.ReportDefinition, null);

                // Uses the parameter values and page settings that ProcessReport stored; e.Error
                // is null by this point, so the started event carries no error.
                _service.ProcessReportAsync(_reportData.Token, _selectedParameterValues, _pageSettingsData);

                // Fire the ProcessReportStarted event.
                RaiseProcessReportStartedEvent(e.Error);

                // start query for page count every second.
                _getPageCountDispatcherTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = new TimeSpan(0, 0, 0, 1)
                };
                _getPageCountDispatcherTimer.Tick += GetPageDispatcherTimerTick;
                _getPageCountDispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                var error = CreateReportServerCustomException(ex);
                _processReportCallback.AsyncError(error);
            }
        }

        #endregion ProcessReport
        #endregion Cache

        /// <summary>
        /// Inflates raw Deflate data, without a zlib or gzip header, into a new array. The nested
        /// using blocks dispose all three streams, and ToArray is taken before disposal.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Stream.Dipose can be called multiple times without raising ObjectDisposedException")]
        private static byte[] Decompress(byte[] compressedData)
        {
            using (var stream = new MemoryStream(compressedData))
            using (var deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
            using (var memoryStream = new MemoryStream())
            {
                deflateStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
        #endregion IReportProcessor implementation

        /// <summary>
        /// Stores the callback and requests all fragments for the session. Before the session
        /// exists it returns without calling back.
        /// </summary>
        public void GetFragments(IAsyncReportProcessorAction<IEnumerable<Fragment>> callback)
        {
            Synetors.Reports.DataContract.NotNull(callback, "callback");

            if (_reportData == null)
            {
                return;
            }

            _getFragmentsCallback = callback;
            _service.GetFragmentsAsync(_reportData.Token);
        }

        /// <summary>
        /// Used both by callers and by the polling timer, which share _pageCountCallback; whoever
        /// called last receives the next reply.
        /// </summary>
        public void PageCount(IAsyncReportProcessorAction<int> callback)
        {
            Synetors.Reports.DataContract.NotNull(callback, "callback");

            if (_reportData == null)
            {
                return;
            }

            _pageCountCallback = callback;
            _service.PageCountAsync(_reportData.Token);
        }

        /// <summary>
        /// Needs no session, because it sends the report source itself. Like ProcessReport, it
        /// forwards the parameter dictionary only when it is a Dictionary, and null otherwise.
        /// </summary>
        public void GetParametersValues(IDictionary<string, string> selectedParametersValues, IAsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>> callback)
        {
            _getParametersValuesCallback = callback;

            var selectedParameters = selectedParametersValues as Dictionary<string, string>;

            _service.GetParametersValuesAsync(_reportSource, selectedParameters);
        }

        /// <summary>
        /// Forwards the parameter list, or the mapped error, to the last stored callback.
        /// </summary>
        private void GetParametersValuesCompleted(object sender, GetParametersValuesCompletedEventArgs e)
        {
            if (_getParametersValuesCallback == null)
            {
                return;
            }

            if (e.Error != null)
            {
                EngineException error = CreateReportServerCustomException(e.Error);
                _getParametersValuesCallback.AsyncError(error);
                return;
            }

            _getParametersValuesCallback.Result(e.Result);

        }

        /// <summary>
        /// Does nothing; the service client and the session are left as they are.
        /// </summary>
        public void CloseProcessor()
        { }

        #region IReportExporter Members

        /// <summary>
        /// Each export gets a new ReportExporter bound to this processor, and this method returns
        /// whatever that exporter's Export returns.
        /// </summary>
        public IReportExporter Export(IBitmapRenderingService bitmapRenderingService, Stream targetStream, string renderingFormat, ExportCallback callback, IEnumerable<EmbeddedFont> embeddedFonts, int totalPages)
        {
            var exporter = new ReportExporter(this);
            return exporter.Export(bitmapRenderingService, targetStream, renderingFormat, callback, embeddedFonts, totalPages);
        }

        public void Export(IBitmapRenderingService bitmapRenderingService, Stream targetStream, string renderingFormat, IEnumerable<EmbeddedFont> embeddedFonts, int totalPages)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null exporter is ignored.
        /// </summary>
        public void CancelExport(IReportExporter exporter)
        {
            if (exporter != null)
            {
                exporter.CancelExport(null);
            }
        }
        #endregion

        #region Service

        // The binding allowed size is 2gb - 1
        private const int ServiceMaxBytesStreamSize = 0x7FFFFFFF;

        /// <summary>
        /// Tries the client constructor that reads a named endpoint configuration. When that throws
        /// InvalidOperationException, it builds a binding in code: binary message encoding over
        /// HTTP, ten-minute open, send, receive and close timeouts, buffers for messages up to
        /// 0x7FFFFFFF bytes, and a one-hour operation timeout.
        /// </summary>
        private void ConfigureReportsServer(Uri serviceUri)
        {
            var endpoint = new EndpointAddress(serviceUri, new AddressHeader[0]);
            try
            {
                _service = new ReportProcessorServiceClient("CustomBinding_IReportProcessorService", endpoint);
            }
            catch (InvalidOperationException)
            {
                var timeout = new TimeSpan(0, 10, 0);
                var binaryMessageEncodingBindingElement = new BinaryMessageEncodingBindingElement();

                var httpTransport = new HttpTransportBindingElement
                {
                    MaxBufferSize = ServiceMaxBytesStreamSize,
                    MaxReceivedMessageSize = ServiceMaxBytesStreamSize
                };

                var binding = new CustomBinding(binaryMessageEncodingBindingElement, httpTransport)
                {
                    OpenTimeout = timeout,
                    SendTimeout = timeout,
                    ReceiveTimeout = timeout,
                    CloseTimeout = timeout
                };

                _service = new ReportProcessorServiceClient(binding, endpoint);
                _service.InnerChannel.OperationTimeout = new TimeSpan(1, 0, 0);
            }
        }

        /// <summary>
        /// Resolves a relative server URI against the application's origin. It then registers the
        /// absolute URI as a WebRequest prefix created by the ClientHttp stack, so requests under
        /// it use that stack.
        /// </summary>
        private static void RegisterServerUriInClientHttp(Uri reportServerUri)
        {
            // Register the report server URI to be accessed through the ClientHttp networking stack.
            var clientScheme = reportServerUri;
            if (!reportServerUri.IsAbsoluteUri)
            {
                // Relative URI provided.
                var hostUri = HostSource();
                if (hostUri != null)
                {
                    // Removing the host URI's local path leaves scheme, host and port, which
                    // becomes the base for the relative server URI.
                    var appRootPath = hostUri.ToString().Replace(hostUri.LocalPath, string.Empty);

                    // Create the absolute report server URI.
                    clientScheme = new Uri(new Uri(appRootPath, UriKind.Absolute), reportServerUri);
                }
            }

            System.Net.WebRequest.RegisterPrefix(clientScheme.AbsoluteUri, System.Net.Browser.WebRequestCreator.ClientHttp);
        }

        /// <summary>
        /// The URI the application came from. In a method of its own, so that an absolute server URI
        /// never loads the browser host (where the presentation framework is missing, a method that
        /// names Application cannot even be compiled).
        /// </summary>
        private static Uri HostSource()
        {
            return Application.Current.Host.Source;
        }

        /// <summary>
        /// Subscribes the eight request handlers and, when asked, the cancel handler. The flag lets
        /// cancellation keep its handler while the others are removed.
        /// </summary>
        private void AttachServerEvents(bool attachCancel)
        {
            _service.CreateSessionForReportCompleted += this.ServiceCreateSessionForReportCompleted;
            _service.GetParametersValuesCompleted += this.GetParametersValuesCompleted;
            _service.ProcessReportCompleted += this.ServiceProcessReportCompleted;
            _service.HasEndedProcessingCompleted += this.ServiceHasEndedProcessingCompleted;
            _service.PageCountCompleted += this.ServicePageCountCompleted;
            _service.GetPageRangeCompleted += this.ServiceGetPageRangeCompleted;
            _service.GetFragmentsCompleted += this.ServiceGetFragmentsCompleted;
            _service.RepaginateCompleted += this.ServiceRepaginateCompleted;

            if (attachCancel)
            {
                _service.CancelCompleted += this.ServiceCancelCompleted;
            }
        }

        /// <summary>
        /// Mirror of AttachServerEvents. CancelProcessing passes false so the cancel reply still
        /// arrives, and ServiceCancelCompleted passes true to finish the detach.
        /// </summary>
        private void DetachServerEvents(bool detachCancel)
        {
            _service.CreateSessionForReportCompleted -= this.ServiceCreateSessionForReportCompleted;
            _service.GetParametersValuesCompleted -= this.GetParametersValuesCompleted;
            _service.ProcessReportCompleted -= this.ServiceProcessReportCompleted;
            _service.HasEndedProcessingCompleted -= this.ServiceHasEndedProcessingCompleted;
            _service.PageCountCompleted -= this.ServicePageCountCompleted;
            _service.GetPageRangeCompleted -= this.ServiceGetPageRangeCompleted;
            _service.GetFragmentsCompleted -= this.ServiceGetFragmentsCompleted;
            _service.RepaginateCompleted -= this.ServiceRepaginateCompleted;

            if (detachCancel)
            {
                _service.CancelCompleted -= this.ServiceCancelCompleted;
            }
        }

        /// <summary>
        /// Forwards the server's answer to the callback stored by HasEndedProcessing; it does not
        /// update _processingCompleted.
        /// </summary>
        private void ServiceHasEndedProcessingCompleted(object sender, HasEndedProcessingCompletedEventArgs e)
        {
            if (_hasEndedProcessingCallback == null)
            {
                return;
            }

            if (e.Error != null)
            {
                var error = CreateReportServerCustomException(e.Error);
                _hasEndedProcessingCallback.AsyncError(error);
                return;
            }

            _hasEndedProcessingCallback.Result(e.Result);
        }

        #endregion Service

        #region IDisposable Members

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. Only the page cache is released, and
        /// only when disposing is true.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Free any other managed objects here.
                _cache.Dispose();
            }

            _disposed = true;
        }

        #endregion IDisposable Members

        #endregion Methods
    }
}
