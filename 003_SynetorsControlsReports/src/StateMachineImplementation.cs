using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Synetors.Models.Presentation;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Instance;
using Synetors.Reports.Logging;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// The <see cref="IProcessingSessionStateMachine"/> implementation.
    /// </summary>
    /// <remarks>
    /// This class manages and stores information for current processing session between
    /// server and client side and the print service which is instance when use back channel exporting.
    /// </remarks>
    internal class ProcessingSessionStateMachine : IProcessingSessionStateMachine
    {
        private readonly ILogger _log;
        
        /// <summary>
        /// Occurs when a new page is available for display when use server call.
        /// </summary>
        public event EventHandler<ProcessingSessionPageAvailableEventArgs> PageAvailable;

        /// <summary>
        /// Occurs when ProcessReport process is completed.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> ProcessingCompleted;

        /// <summary>
        /// Occurs when Repagination process is completed.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> RepaginatingCompleted;

        /// <summary>
        /// Ocuurs when ReportProcessor cancel processing is completed.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> CancelProcessingCompleted;

        /// <summary>
        /// Occurs when print process is started.
        /// </summary>
        public event EventHandler<PrintServiceStartedEventArgs> PrintStarted;

        /// <summary>
        /// Occurs when print process is finished.
        /// </summary>
        public event EventHandler<PrintServiceFinishedEventArgs> PrintFinished;

        /// <summary>
        /// Occurs when a page is downloaded and ready for stream into xps package.
        /// </summary>
        public event EventHandler<PrintServicePageReadyEventArgs> PageReady;

        /// <summary>
        /// Occurs when print dialog is opened.
        /// </summary>
        public event EventHandler<EventArgs> PrintDialogOpened;

        /// <summary>
        /// Occurs when print dialog is closed.
        /// </summary>
        public event EventHandler<PrintServicePrintDialogClosedEventArgs> PrintDialogClosed;

        /// <summary>
        /// Occurs when current print preparing is started.
        /// </summary>
        public event EventHandler<PrintServicePreparingStartedEventArgs> PrintPreparingStarted;

        /// <summary>
        /// Occurs when current print preparing is finished.
        /// </summary>
        public event EventHandler<PrintServicePreparingFinishedEventArgs> PrintPreparingFinished;

        private readonly IErrorNotifier _errorNotifier;
        private readonly Func<Page, RenderedObject> _renderingFunction;
        /// <summary>
        /// Null before CreateProcessor and after Close. Most public members check it and do nothing
        /// while it is null.
        /// </summary>
        private IReportProcessor _reportProcessor;
        private ReportSource _reportSource;
        /// <summary>
        /// Replaced on every CreateProcessor. Close leaves it in place.
        /// </summary>
        private IReportPrintService _reportPrintService;
        private IDictionary<string, object> _viewerSettings;

        /// <summary>
        /// Gets or sets in memory report for which report processing session will be created.
        /// </summary>
        public Report ReportDefinition { get; set; }

        /// <summary>
        /// Gets or sets the mode in which the report is processed.
        /// </summary>
        public ReportProcessingMode ProcessingMode { get; set; }

        /// <summary>
        /// Gets or sets well formed <see cref="Uri"/> to be used for resolving report definition.
        /// </summary>
        public Uri DefinitionUri { get; set; }

        /// <summary>
        /// Gets well formed <see cref="Uri"/> to be used for communication with web service.
        /// </summary>
        public Uri ServerUri { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether rendering is in process.
        /// </summary>
        public bool RenderInProgress { get; set; }

        /// <summary>
        /// Gets all embedded images in current report.
        /// </summary>
        /// <remarks>
        /// This property is used for back channel exporting, because exporters have to know real size of an image. They must export immediately the current processing page.
        /// </remarks>
        public IEnumerable<EmbeddedImage> EmbeddedImages
        {
            get
            {
                // Before CreateProcessor, or after Close, there are no images, so an empty
                // sequence is returned instead of null.
                if (_reportProcessor != null && _reportProcessor.ReportDefinition != null)
                {
                    return _reportProcessor.ReportDefinition.EmbeddedImages;
                }

                return Enumerable.Empty<EmbeddedImage>();
            }
        }

        /// <summary>
        /// Gets or sets presented report selected parameters and there values.
        /// </summary>
        public IDictionary<string, string> SelectedParameterValues { get; set; }

        /// <summary>
        /// Gets a value indicating whether in memory report is work.
        /// </summary>
        private bool ReportDefinitionSet
        {
            get
            {
                return ReportDefinition != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether source is set.
        /// </summary>
        private bool SourceSet
        {
            get
            {
                return DefinitionUri != null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingSessionStateMachine"/> class.
        /// </summary>
        /// <param name="errorNotifier">The error notifier which will handle the exceptions which occur in <see cref="ProcessingSessionStateMachine"/>.</param>
        /// <param name="renderingFunction">The framework-specific rendering function which will be used in print/print preview.</param>
        internal ProcessingSessionStateMachine(IErrorNotifier errorNotifier,
                                               Func<Synetors.Reports.Instance.Page, RenderedObject> renderingFunction,
                                               IDictionary<string, object> viewerSettings)
        {
            // Both the rendering function and the viewer settings are kept only to build each new
            // ReportPrintService.
            _errorNotifier = errorNotifier;
            _renderingFunction = renderingFunction;
            _viewerSettings = viewerSettings;
            // Logger category used for the errors written by CreateProcessor.
            _log = LogManager.GetLogger("Viewer", "Engine");
        }

        /// <summary>
        /// Factory method of <see cref="IReportProcessor"/>.
        /// </summary>
        /// <param name="renderingEngineFactory">The <see cref="IRenderingEngineFactory"/> that generates <see cref="IReportProcessor"/> instance.</param>
        /// <param name="externalDataSources">The external data sources if any.</param>
        /// <param name="reportDefinition">The report.</param>
        /// <param name="reportAssembly">The external assembly with custom data sources for local usage.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We need this in order to be able to report the exceptions to the user.")]
        public bool CreateProcessor(IRenderingEngineFactory renderingEngineFactory,
                                    IEnumerable<IExternalDataSource> externalDataSources,
                                    Report reportDefinition,
                                    Assembly reportAssembly)
        {
            // An explicit reportDefinition argument wins. Without one, the ReportDefinition
            // property is tried before DefinitionUri. If neither is set, GetReportSource returns
            // null and that null is handed to the factory.
            _reportSource = reportDefinition == null 
                                ? GetReportSource() 
                                : new ModelReportSource(reportDefinition);
            
            try
            {
                // Every mode other than Local builds a remote engine, so ServerUri only matters in
                // that branch. externalDataSources and reportAssembly only matter in the Local
                // branch.
                _reportProcessor = ProcessingMode == ReportProcessingMode.Local ?
                                       renderingEngineFactory.CreateLocalEngine(_reportSource, externalDataSources, reportAssembly) :
                                       renderingEngineFactory.CreateRemoteEngine(_reportSource, ServerUri);

                // The print service is rebuilt for every new processor so that printing always
                // reads pages from the current processor and not from one that has been replaced.
                RecreateReportPrintService(_reportProcessor);
                return true;
            }
            catch (EngineException ex)
            {
                // An engine failure surfaces with the engine's own message. Any other exception
                // gets the generic message and is kept as the inner exception. Either way the
                // method throws, so it never returns false.
                var exc = new ReportViewerException(ex.Message);
                _log.Error("EngineException occurred in CreateProcessor method.", ex);
                throw exc;
            }
            catch (Exception ex)
            {
                var exc = new ReportViewerException(SR.ReportProcessingUnknownErrorErrorMsg, ex);
                _log.Error("Exception occurred in CreateProcessor method.", ex);
                throw exc;
            }
        }

        /// <summary>
        /// Process currently created processing session instance.
        /// </summary>
        /// <param name="pageSettingsData">The page settings data.</param>
        public void ProcessReport(PageSettingsData pageSettingsData)
        {
            RenderInProgress = true;

            // Subscriptions are added on every call and are only removed in Close. Call this once
            // per processor created by CreateProcessor, or each notice is relayed once per call. A
            // processor must already exist, because this field is not checked for null.
            _reportProcessor.ProcessReportStarted += ReportProcessorProcessReportStarted;
            _reportProcessor.PageAvailable += ReportProcessorPageAvailable;
            _reportProcessor.ProcessReportCompleted += ReportProcessorProcessReportCompleted;
            _reportProcessor.CancelProcessingCompleted += ReportProcessorCancelProcessingCompleted;
            _reportProcessor.RepaginationCompleted += ReportProcessorRepaginationCompleted;

            // The page count passed to Result is ignored. Pages and completion reach the viewer
            // through the PageAvailable and ProcessReportCompleted events, and the count can be
            // read with PageCount.
            var callback = new AsyncReportProcessorAction<int>
            {
                Result = pagesCount => { },
                AsyncError = ex => _errorNotifier.CheckIfErrorOccurred(ex)
            };

            _reportProcessor.ProcessReport(SelectedParameterValues, pageSettingsData, callback);
        }

        /// <summary>
        /// Determines if PageSettings has valid(any=0)(not LessThanZero) values.
        /// </summary>
        /// <param name="settings">Page Settings</param>
        /// <returns>Whether settings's members are correctly set.</returns>
        public bool ValidPageSettings(PageSettingsData settings)
        {
            // Width and height must be strictly positive, while margins may be zero. For example,
            // 850 by 1100 with all margins 0 is valid, and a height of 0 is not.
            return settings != null &&
                       settings.Width > 0 &&
                       settings.Height > 0 &&
                       settings.LeftMargin >= 0 &&
                       settings.RightMargin >= 0 &&
                       settings.TopMargin >= 0 &&
                       settings.BottomMargin >= 0;
        }

        /// <summary>
        /// Repaginate currently created processing session instance.
        /// </summary>
        /// <param name="pageSettingsData">The page settings data.</param>
        public void Repaginate(PageSettingsData pageSettingsData)
        {
            RenderInProgress = true;

            if (this.ProcessingMode == ReportProcessingMode.Local)
            {
                // Removing before adding leaves exactly one PageAvailable subscription. Removing a
                // handler that is not attached does nothing, so this works whether or not
                // ProcessReport ran first. Remote mode keeps whatever subscription it already has.
                this._reportProcessor.PageAvailable -= this.ReportProcessorPageAvailable;
                this._reportProcessor.PageAvailable += this.ReportProcessorPageAvailable;
            }

            var callback = new AsyncReportProcessorAction<int>
            {
                Result = pagesCount => { },
                AsyncError = ex => _errorNotifier.CheckIfErrorOccurred(ex)
            };

            // RenderInProgress is set above but is never cleared by this method or its callback.
            _reportProcessor.Repaginate(pageSettingsData, callback);
        }

        /// <summary>
        /// Indicates whether ProcessReport method has ended.
        /// </summary>
        /// <returns>The valud determining whether ProcessReport has ended.</returns>
        public bool HasEndedProcessing()
        {
            return _reportProcessor != null && _reportProcessor.HasEndedProcessing();
        }

        /// <summary>
        /// Indicates whether Repaginate method has ended.
        /// </summary>
        /// <returns>The valud determining whether Repaginate has ended.</returns>
        public bool HasEndedRepaginating()
        {
            return _reportProcessor != null && _reportProcessor.HasEndedRepaginating();
        }

        /// <summary>
        /// Gets currently created <see cref="IReportExporter"/> instance.
        /// </summary>
        /// <returns>The currently created <see cref="IReportExporter"/>.</returns>
        public IReportExporter GetReportExporter()
        {
            if (_reportProcessor != null)
            {
                // Returns null when the processor does not also implement IReportExporter.
                return _reportProcessor as IReportExporter;
            }

            return null;
        }
        
        /// <summary>
        /// Cancel current printing.
        /// </summary>
        public void CancelPrinting()
        {
            if (_reportPrintService == null)
            {
                return;
            }

            _reportPrintService.Cancel();
        }

        /// <summary>
        /// Close currently created processing session instance.
        /// </summary>
        /// <remarks>This method should be called to release all resources.</remarks>
        public void Close()
        {
            if (_reportProcessor == null)
            {
                return;
            }

            // CancelProcessingCompleted is deliberately left attached so that the cancellation
            // started below can still be relayed to subscribers of this session.
            _reportProcessor.PageAvailable -= ReportProcessorPageAvailable;
            _reportProcessor.ProcessReportCompleted -= ReportProcessorProcessReportCompleted;
            _reportProcessor.ProcessReportStarted -= ReportProcessorProcessReportStarted;
            _reportProcessor.RepaginationCompleted -= ReportProcessorRepaginationCompleted;

            // RenderInProgress is cleared only when the cancel call reports back, on success or on
            // error. It is not cleared synchronously here.
            var callback = new AsyncReportProcessorAction<bool>
            {
                Result = result => RenderInProgress = false,
                AsyncError = error =>
                {
                    RenderInProgress = false;
                    _errorNotifier.CheckIfErrorOccurred(error);
                }
            };

            _reportProcessor.CancelProcessing(true, callback);

            // The field is cleared right after the cancel request is issued. The guarded methods
            // then do nothing until CreateProcessor runs again. The print service is not released
            // and still refers to the old processor.
            _reportProcessor = null;
        }

        /// <summary>
        /// Receive the asked page.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="callback">The callback which will be called when finishing the process.</param>
        public void GetPage(int pageNumber, IAsyncReportProcessorAction<Page> callback)
        {
            // With no processor the request is dropped and the callback is never invoked, so
            // callers must not wait on it. The same holds for PageCount and GetParametersValues.
            if (_reportProcessor != null)
            {
                _reportProcessor.GetPage(pageNumber, callback);
            }
        }

        /// <summary>
        /// Gets information about page dimensions.
        /// </summary>
        public Synetors.Reports.PageSettings GetPageSettings()
        {
            // Null is returned both when there is no processor and when it has no definition yet.
            if (_reportProcessor != null && _reportProcessor.ReportDefinition != null)
            {
                return _reportProcessor.ReportDefinition.PageSettings;
            }

            return null;
        }

        /// <summary>
        /// Gets report parameters, their valid values and default value.
        /// </summary>
        /// <param name="selectedParameterValues">Visible values of the selected parameters</param>
        /// <param name="action">An instance of <see cref="IAsyncReportProcessorAction"/> which will be used to return the parameters</param>
        public void GetParametersValues(IDictionary<string, string> selectedParameterValues,
                                        IAsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>> action)
        {
            if (_reportProcessor != null)
            {
                // The flag is raised before the request but this method never lowers it, so the
                // supplied action or a later Close has to do that.
                RenderInProgress = true;
                _reportProcessor.GetParametersValues(selectedParameterValues, action);
            }
        }

        /// <summary>
        /// Gets total pages count.
        /// </summary>
        /// <param name="callback">The callback which will be called when finishing the process.</param>
        public void PageCount(IAsyncReportProcessorAction<int> callback)
        {
            if (_reportProcessor != null)
            {
                _reportProcessor.PageCount(callback);
            }
        }
        
        /// <summary>
        /// Print current report by informed page settings.
        /// </summary>
        /// <param name="currentPageSettingsData">The curnet page settings.</param>
        public void Print(PageSettingsData currentPageSettingsData)
        {
            // Printing needs both a processor and a print service. When either is missing, nothing
            // happens and no print events are raised.
            if (_reportProcessor != null && _reportPrintService != null)
            {
                _reportPrintService.PrintWithDialog(currentPageSettingsData);
            }
        }

        /// <summary>
        /// Empty event handler.
        /// </summary>
        private static void ReportProcessorProcessReportStarted(object sender, ReportProcessorEventArgs e)
        {
        }

        /// <summary>
        /// Recreates currently created <see cref="ReportPrintService"/>.
        /// </summary>
        /// <param name="reportProcessor">The currently created <see cref="IReportProcessor"/>.</param>
        private void RecreateReportPrintService(IReportProcessor reportProcessor)
        {
            // Handlers on the previous service are removed so that it can no longer raise events
            // through this session after it has been replaced.
            if (_reportPrintService != null)
            {
                _reportPrintService.PrintStarted -= ReportPrintServicePrintStarted;
                _reportPrintService.PrintFinished -= ReportPrintServicePrintFinished;
                _reportPrintService.PageReady -= ReportPrintServicePageReady;
                _reportPrintService.PrintDialogOpened -= ReportPrintServicePrintDialogOpened;
                _reportPrintService.PrintDialogClosed -= ReportPrintServicePrintDialogClosed;
                _reportPrintService.PreparingStarted -= ReportPrintServicePreparingStarted;
                _reportPrintService.PreparingFinished -= ReportPrintServicePreparingFinished;
            }

            _reportPrintService = new ReportPrintService(reportProcessor, _renderingFunction, _viewerSettings);
            _reportPrintService.PrintStarted += ReportPrintServicePrintStarted;
            _reportPrintService.PrintFinished += ReportPrintServicePrintFinished;
            _reportPrintService.PageReady += ReportPrintServicePageReady;
            _reportPrintService.PrintDialogOpened += ReportPrintServicePrintDialogOpened;
            _reportPrintService.PrintDialogClosed += ReportPrintServicePrintDialogClosed;
            _reportPrintService.PreparingStarted += ReportPrintServicePreparingStarted;
            _reportPrintService.PreparingFinished += ReportPrintServicePreparingFinished;
        }

        /// <summary>
        /// Raises the <see cref="PrintPreparingStarted"/> event.
        /// </summary>
        private void ReportPrintServicePreparingStarted(object sender, PrintServicePreparingStartedEventArgs e)
        {
            if (PrintPreparingStarted != null)
            {
                // The print relays pass the print service as sender, not this session. The
                // processor relays likewise pass the processor.
                PrintPreparingStarted(sender, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="PrintPreparingFinished"/> event.
        /// </summary>
        private void ReportPrintServicePreparingFinished(object sender, PrintServicePreparingFinishedEventArgs e)
        {
            if (PrintPreparingFinished != null)
            {
                PrintPreparingFinished(sender, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="PrintDialogOpened"/> event.
        /// </summary>
        private void ReportPrintServicePrintDialogOpened(object sender, EventArgs e)
        {
            if (PrintDialogOpened != null)
            {
                PrintDialogOpened(sender, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="PrintDialogClosed"/> event.
        /// </summary>
        private void ReportPrintServicePrintDialogClosed(object sender, PrintServicePrintDialogClosedEventArgs e)
        {
            if (PrintDialogClosed != null)
            {
                PrintDialogClosed(sender, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ProcessingSessionStateMachine.PageReady"/> event.
        /// </summary>
        private void ReportPrintServicePageReady(object sender, PrintServicePageReadyEventArgs e)
        {
            if (PageReady != null)
            {
                PageReady(sender, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ProcessingSessionStateMachine.PrintFinished"/> event.
        /// </summary>
        private void ReportPrintServicePrintFinished(object sender, PrintServiceFinishedEventArgs e)
        {
            if (PrintFinished != null)
            {
                PrintFinished(sender, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ProcessingSessionStateMachine.PrintStarted"/> event.
        /// </summary>
        private void ReportPrintServicePrintStarted(object sender, PrintServiceStartedEventArgs e)
        {
            if (PrintStarted != null)
            {
                PrintStarted(sender, e);
            }
        }
        
        /// <summary>
        /// Gets the report source.
        /// </summary>
        private ReportSource GetReportSource()
        {
            // A set ReportDefinition takes priority over DefinitionUri.
            if (ReportDefinitionSet)
            {
                return new ModelReportSource(ReportDefinition);
            }

            if (SourceSet)
            {
                return new UriReportSource(DefinitionUri);
            }

            return null;
        }

        /// <summary>
        /// Handles the ReportProcessor.PageAvailable event.
        /// </summary>
        private void ReportProcessorPageAvailable(object sender, PageAvailableEventArgs e)
        {
            if (PageAvailable != null)
            {
                // The processor's arguments are rewrapped with this session so subscribers can
                // tell which session produced the page. The page number and error are passed
                // through unchanged.
                PageAvailable(sender,
                              new ProcessingSessionPageAvailableEventArgs(e.PageNumber, e.Error, this));
            }
        }

        /// <summary>
        /// Handles the ReportProcessor.ProcessReportCompleted event.
        /// </summary>
        private void ReportProcessorProcessReportCompleted(object sender, ReportProcessorEventArgs e)
        {
            if (ProcessingCompleted != null)
            {
                ProcessingCompleted(sender, e);
            }
        }

        /// <summary>
        /// Handles the ReportProcessor.RepaginationCompleted event.
        /// </summary>
        private void ReportProcessorRepaginationCompleted(object sender, ReportProcessorEventArgs e)
        {
            if (RepaginatingCompleted != null)
            {
                RepaginatingCompleted(sender, e);
            }
        }

        /// <summary>
        /// Handles the ReportProcessor.CancelProcessingCompleted event.
        /// </summary>
        private void ReportProcessorCancelProcessingCompleted(object sender, ReportProcessorEventArgs e)
        {
            if (CancelProcessingCompleted != null)
            {
                CancelProcessingCompleted(sender, e);
            }
        }
    }

    /// <summary>
    /// Event arguments for events in <see cref="IProcessingSessionStateMachine"/>.
    /// </summary>
    internal class ProcessingSessionPageAvailableEventArgs : PageAvailableEventArgs
    {
        /// <summary>
        /// Lets handlers reach the session that raised the page without holding their own reference
        /// to it.
        /// </summary>
        private readonly IProcessingSessionStateMachine _processingSession;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingSessionPageAvailableEventArgs"/> class.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="error">The error that occurred while producing the page.</param>
        /// <param name="processingSession">The current processing session.</param>
        internal ProcessingSessionPageAvailableEventArgs(int pageNumber, Exception error,
                                            IProcessingSessionStateMachine processingSession)
            : base(pageNumber, error)
        {
            _processingSession = processingSession;
        }

        /// <summary>
        /// Gets the current <see cref="IProcessingSessionStateMachine"/> instance.
        /// </summary>
        /// <value>The current <see cref="IProcessingSessionStateMachine"/> instance.</value>
        internal IProcessingSessionStateMachine ProcessingSession
        {
            get { return _processingSession; }
        }
    }
}
