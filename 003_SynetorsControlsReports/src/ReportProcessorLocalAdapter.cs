namespace Synetors.Controls.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Synetors.Reports;
    using Synetors.Reports.Client;
    using Synetors.Reports.Client.Services.Report;
    using Synetors.Reports.Controls;
    using Synetors.Reports.Engine;
    using Synetors.Reports.Communication;
    using Synetors.Reports.Instance;
    using Synetors.Reports.Util;

    /// <summary>
    /// Exposes a report processor that runs the report locally.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class is big because of the large amount of methods.")]
    internal sealed class ReportProcessorLocalAdapter : IReportProcessor, IReportExporter, IDisposable
    {
        /// <summary>
        /// Holds an instance of the report processor which executes the report.
        /// </summary>
        private readonly IReportProcessor _reportProcessor;

        ///<summary>
        /// Holds a reference to the report instance session.
        ///</summary>
        private IReportInstanceSession _session;

        /// <summary>
        /// Determines whether this instance is disposed or not.
        /// </summary>
        private bool _disposed;

        #region IReportProcessorEvents

        /// <summary>
        /// Occurs when the report processing has started.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> ProcessReportStarted;

        /// <summary>
        /// Occurs when the report processing has completed.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> ProcessReportCompleted;

        /// <summary>
        /// Occurs when the processor has received a call to cancel the processing and the processor has stopped processing.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> CancelProcessingCompleted;
        
        /// <summary>
        /// Occurs when the repagination process of a report has completed.
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> RepaginationCompleted;

        /// <summary>
        /// Occurs when the processor has a page available.
        /// </summary>
        public event EventHandler<PageAvailableEventArgs> PageAvailable;
        #endregion

        #region IReportProcessorLocalAdapter

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportProcessorLocalAdapter"/> class.
        /// </summary>
        /// <param name="session">The report instance session to process.</param>
        public ReportProcessorLocalAdapter(IReportInstanceSession session)
        {
            this._session = session;
            // The processor shares the same session object that Dispose later releases, so the
            // processor must not be used after disposal.
            this._reportProcessor = new ReportProcessor(this._session);
            // The adapter re-raises the inner processor's events as its own, so callers subscribe
            // only to the adapter.
            this._reportProcessor.PageAvailable += this.ReportProcessorPageAvailable;
            this._reportProcessor.ProcessReportCompleted += this.ReportProcessorProcessReportCompleted;
            this._reportProcessor.ProcessReportStarted += this.ReportProcessorProcessReportStarted;
            this._reportProcessor.CancelProcessingCompleted += this.ReportProcessorCancelProcessingCompleted;
            this._reportProcessor.RepaginationCompleted += this.ReportProcessorRepaginationCompleted;
            this._disposed = false;
        }
        #endregion // IReportProcessorLocalAdapter

        #region IDisposableParameters

        /// <summary>
        /// Releases unmanaged and managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region IReportProcessorMembers

        /// <summary>
        /// Gets the definition of the report being processed.
        /// </summary>
        public Report ReportDefinition
        {
            get
            {
                return this._reportProcessor.ReportDefinition;
            }
        }

        /// <summary>
        /// Processes the current definition of the report.
        /// </summary>
        /// <param name="parameters">Collection of parameters that will define how the report is to be processed.</param>
        /// <param name="pageSettingsData">An instance that holds the size of a page.</param>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report processing is finished.</param>
        public void ProcessReport(IDictionary<string, string> parameters, PageSettingsData pageSettingsData, IAsyncReportProcessorAction<int> callback)
        {
            AsyncReportProcessorAction<int> asyncCallback = new AsyncReportProcessorAction<int>
            {
                Result = (pagesCount) =>
                {
                    if (callback != null)
                    {
                        callback.Result(pagesCount);
                    }
                },

                AsyncError = ex =>
                {
                    // A failed run is reported through ProcessReportCompleted with the engine
                    // exception; only when that event has no handler does it go to the caller's
                    // callback.
                    var engineException = GetEngineException(ex, e => new ProcessingReportEngineError(e));
                    if (this.ProcessReportCompleted != null)
                    {
                        this.ProcessReportCompleted(null, new ReportProcessorEventArgs(engineException));
                    }
                    else if (callback != null && callback.AsyncError != null)
                    {
                        callback.AsyncError(engineException);
                    }
                }
            };

            this._reportProcessor.ProcessReport(parameters, pageSettingsData, asyncCallback);
        }

        /// <summary>
        /// Processes the current definition of the report.
        /// </summary>
        /// <param name="parameters">Collection of parameters that will define how the report is to be processed.</param>
        /// <param name="pageSettingsData">An instance that holds the size of a page.</param>
        public void ProcessReport(IDictionary<string, string> parameters, PageSettingsData pageSettingsData)
        {
            // Only the callback overload is supported here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cancels the processing of the report definition.
        /// </summary>
        /// <param name="cleanReportResources">A flag that determines whether resources used while processing the reports will be cleaned when the process ends.</param>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report processing is finished.</param>
        public void CancelProcessing(bool cleanReportResources, IAsyncReportProcessorAction<bool> callback)
        {
            // Page, started and completed notifications are dropped before cancelling so that no
            // pages or completions arrive from the run being stopped. They are not subscribed
            // again, so a later ProcessReport on this adapter raises none of them; cancel and
            // repagination notifications still pass through.
            this._reportProcessor.PageAvailable -= this.ReportProcessorPageAvailable;
            this._reportProcessor.ProcessReportCompleted -= this.ReportProcessorProcessReportCompleted;
            this._reportProcessor.ProcessReportStarted -= this.ReportProcessorProcessReportStarted;
            this._reportProcessor.CancelProcessing(cleanReportResources, callback);
        }

        #region HasEndedCancelProcessing

        /// <summary>
        /// Determines whether the CancelProcessing method has completed and the engine has finished processing the report's definition.
        /// </summary>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report processing is finished.</param>
        public void HasEndedCancelProcessing(IAsyncReportProcessorAction<bool> callback)
        {
            DataContract.NotNull(callback, "callback");

            this._reportProcessor.HasEndedCancelProcessing(callback);
        }
        #endregion

        #region HasEndedProcessing

        /// <summary>
        /// Gets a flag indicating if the <see cref="M:ProcessReport"/> method has completed.
        /// </summary>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report processing is finished.</param>
        public void HasEndedProcessing(IAsyncReportProcessorAction<bool> callback)
        {
            DataContract.NotNull(callback, "callback");

            this._reportProcessor.HasEndedProcessing(callback);
        }

        /// <summary>
        /// Gets a flag indicating if the <see cref="M:ProcessReport"/> method has completed.
        /// </summary>
        public bool HasEndedProcessing()
        {
            return this._reportProcessor.HasEndedProcessing();
        }

        /// <summary>
        /// Gets a flag indicating if the <see cref="M:Repaginate"/> method has completed.
        /// </summary>
        public bool HasEndedRepaginating()
        {
            return this._reportProcessor.HasEndedRepaginating();
        }

        #endregion HasEndedProcessing

        #region GetPage

        /// <summary>
        /// Gets a page given its page number.
        /// </summary>
        /// <param name="pageNumber">The number of the page to get starting from 1.</param>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report processing is finished.</param>
        public void GetPage(int pageNumber, IAsyncReportProcessorAction<Page> callback)
        {
            // A single page is asked for as a one-page range, for example page 3 becomes "3-3", so
            // it goes through the same validation and error handling as GetPageRange.
            var range = string.Format(CultureInfo.InvariantCulture, "{0}-{0}", pageNumber);
            var getPageCallback = new AsyncReportProcessorAction<IEnumerable<Page>>
            {
                AsyncError = callback.AsyncError,
                Result = pages => pages.All(
                    page =>
                    {
                        callback.Result(page);
                        return true;
                    })
            };

            GetPageRangeHelper(range, getPageCallback);
        }
        #endregion GetPage

        #region GetPageRange

        /// <summary>
        /// Gets a page enumerable given a page range.
        /// </summary>
        /// <param name="range">The range of the pages to get.</param>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report processing is finished.</param>
        public void GetPageRange(string range, IAsyncReportProcessorAction<IEnumerable<Page>> callback)
        {
            this.GetPageRangeHelper(range, callback);
        }
        #endregion GetPageRange

        #region GetFragments
        public void GetFragments(IAsyncReportProcessorAction<IEnumerable<Fragment>> callback)
        {
            DataContract.NotNull(callback, "callback");

            this._reportProcessor.GetFragments(callback);
        }
        #endregion // GetFragments

        #region PageCount

        /// <summary>
        /// Gets the page count.
        /// </summary>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report processing is finished.</param>
        public void PageCount(IAsyncReportProcessorAction<int> callback)
        {
            DataContract.NotNull(callback, "callback");

            this._reportProcessor.PageCount(callback);
        }
        #endregion PageCount

        #region Repaginate

        /// <summary>
        /// Re-paginates a report.
        /// This method will be executed asynchronously and when it finishes it calls the <see cref="E:RepaginationCompleted"/> event of this processor.
        /// </summary>
        /// <param name="pageSettingsData">An instance of <see cref="PageSettingsData"/> that contains the settings for the size of the page.</param>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report processing is finished.</param>
        public void Repaginate(PageSettingsData pageSettingsData, IAsyncReportProcessorAction<int> callback)
        {
            // Results pass straight through, but errors are wrapped so the caller always receives
            // an EngineException.
            var asyncCallback = new AsyncReportProcessorAction<int>
            {
                Result = callback.Result,
                AsyncError = ex =>
                {
                    var engineException = GetEngineException(ex, e => new RepaginateEngineError(e));
                    callback.AsyncError(engineException);
                }
            };

            this._reportProcessor.Repaginate(pageSettingsData, asyncCallback);
        }
        #endregion Repaginate

        #region Export

        /// <summary>
        /// Exports a page into a stream given its render format.
        /// </summary>
        /// <param name="bitmapRenderingService">The instance of a service that will take the bitmap members and create real bitmaps for the pager to display.</param>
        /// <param name="targetStream">The stream where the report will be exported to in the given rendering format. IOWriter object.</param>
        /// <param name="renderingFormat">The rendering format to use for generating the file.</param>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when the report export is finished.</param>
        /// <param name="embeddedFonts">An array containing the embeddedfonts to be recorded to pdf.</param>
        /// <param name="totalPages">The total number of pages in the report.</param>
        /// <returns>An instance of an object that can be used to cancel the export async operation.</returns>
        public IReportExporter Export(IBitmapRenderingService bitmapRenderingService, System.IO.Stream targetStream, string renderingFormat, ExportCallback callback, IEnumerable<EmbeddedFont> embeddedFonts, int totalPages)
        {
            DataContract.NotNull(callback, "callback");
            // Each call gets its own exporter; the returned instance is what CancelExport needs to
            // stop that export.
            var reportExporter = new ReportExporter(this);
            return reportExporter.Export(bitmapRenderingService, targetStream, renderingFormat, callback, embeddedFonts, totalPages);
        }

        /// <summary>
        /// Exports a page into a stream given its render format.
        /// </summary>
        /// <param name="bitmapRenderingService">The instance of a service that will take the bitmap members and create real bitmaps for the pager to display.</param>
        /// <param name="targetStream">The stream where the report will be exported to in the given rendering format. IOWriter object.</param>
        /// <param name="renderingFormat">The rendering format to use for generating the file.</param>
        /// <param name="embeddedFonts">An array containing the embeddedfonts to be recorded to pdf.</param>
        /// <param name="totalPages">The total number of pages in the report.</param>
        public void Export(IBitmapRenderingService bitmapRenderingService, System.IO.Stream targetStream, string renderingFormat, IEnumerable<EmbeddedFont> embeddedFonts, int totalPages)
        {
            // Only the callback overload is supported here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cancels the export of the report through the service.
        /// </summary>
        /// <param name="exporter">The instance of the exporter that will be cancelled.</param>
        public void CancelExport(IReportExporter exporter)
        {
            if (exporter != null)
            {
                // No callback is given, so the caller is not told when cancellation finishes.
                exporter.CancelExport(null);
            }
        }
        #endregion Export

        #region GetParametersValues

        /// <summary>
        /// Gets the updated parameters with an enumerable configuration given the new selected parameters.
        /// </summary>
        /// <param name="selectedParametersValues">Enumerable with the values of the new selected parameters, the key of the dictionary is the name of the parameter and the value is the new selected value.</param>
        /// <param name="callback">An instance of an object that has callback methods that will be executed when parameter values are fetched and all dependend configurations have been updated</param>
        public void GetParametersValues(IDictionary<string, string> selectedParametersValues, IAsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>> callback)
        {
            DataContract.NotNull(callback, "callback");

            var asyncCallback = new AsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>>
            {
                Result = parameters => callback.Result(parameters),
                AsyncError = ex =>
                {
                    // Parameter lookup failures are reported as engine exceptions carrying a
                    // parameters error.
                    var engineException = GetEngineException(ex, e => new GetParametersEngineError(e));
                    callback.AsyncError(engineException);
                }
            };

            this._reportProcessor.GetParametersValues(selectedParametersValues, asyncCallback);
        }
        #endregion GetParametersValues
        #endregion IReportProcessorMembers

        #region IReportView members

        /// <summary>
        /// Closes the report processor.
        /// </summary>
        public void CloseProcessor()
        {
        }
        #endregion IReportView members

        #region Private instance methods

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needed to catch a COM exception on the Winforms designer")]
        private static EngineException GetEngineException(Exception ex, Func<Exception, EngineError> specificErrorBuilder)
        {
            // An EngineException is returned unchanged, so errors already wrapped upstream are not
            // wrapped again.
            EngineException engineException = ex as EngineException;
            if (engineException != null)
            {
                return engineException;
            }

            InternalEngineException internalException = ex as InternalEngineException;
            try
            {
                // An internal engine exception keeps its message, inner exception and full error
                // list in the new EngineException.
                if (internalException != null)
                {
                    engineException = new EngineException(internalException.Message, internalException.InnerException);
                    engineException.AddErrorRange(internalException.Errors);
                }
                else
                {
                    // Any other exception becomes a single specific error from the builder, and
                    // its message becomes the exception message.
                    var error = specificErrorBuilder(ex);
                    engineException = new EngineException(error.Message);
                    engineException.AddError(error);
                }
            }
            catch (Exception e)
            {
                // If building the wrapper throws, the failure from that attempt is wrapped with
                // the same builder, so a caller still gets an EngineException rather than a second
                // exception.
                var error = specificErrorBuilder(e);
                engineException = new EngineException(error.Message);
                engineException.AddError(error);
            }

            return engineException;
        }

        private void ReportProcessorPageAvailable(object sender, PageAvailableEventArgs e)
        {
            if (this.PageAvailable != null)
            {
                // Pages are the only event re-raised with this adapter as sender; the other events
                // pass a null sender.
                this.PageAvailable(this, e);
            }
        }

        private void ReportProcessorProcessReportStarted(object sender, ReportProcessorEventArgs e)
        {
            if (this.ProcessReportStarted != null)
            {
                this.ProcessReportStarted(null, e);
            }
        }

        private void ReportProcessorProcessReportCompleted(object sender, ReportProcessorEventArgs e)
        {
            if (this.ProcessReportCompleted != null)
            {
                this.ProcessReportCompleted(null, e);
            }
        }

        private void ReportProcessorRepaginationCompleted(object sender, ReportProcessorEventArgs e)
        {
            // The inner RepaginationCompleted event is forwarded as ProcessReportCompleted, which
            // the viewer ends a repagination on, and as this adapter's RepaginationCompleted.
            if (this.ProcessReportCompleted != null)
            {
                this.ProcessReportCompleted(null, e);
            }
            if (this.RepaginationCompleted != null)
            {
                this.RepaginationCompleted(null, e);
            }
        }

        private void ReportProcessorCancelProcessingCompleted(object sender, ReportProcessorEventArgs e)
        {
            if (this.CancelProcessingCompleted != null)
            {
                this.CancelProcessingCompleted(null, e);
            }
        }

        /// <summary>
        /// Only the session is released, and only once; the inner processor keeps its event
        /// subscriptions to this adapter.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // The session is disposed only when it implements IDisposable; either way the
                    // reference is dropped.
                    var disposable = this._session as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                this._session = null;
                
                this._disposed = true;
            }
        }

        private void GetPageRangeHelper(string range, IAsyncReportProcessorAction<IEnumerable<Page>> callback)
        {
            DataContract.NotNull(range, "range");
            DataContract.NotNull(callback, "callback");

            // Validate Range
            if (!Utilities.ValidatePageRange(range))
            {
                var error = new InvalidPageRangeEngineError();
                callback.AsyncError(new EngineException(error.Message));
                return ;
            } 

            Func<Exception, EngineError> getPageRangeErrorBuilder = ex => new GetPageRangeEngineError(ex);

            var getPageRangeCallback = new AsyncReportProcessorAction<IEnumerable<Page>>
            {
                Result = pages =>
                {
                    // A null page list is dropped silently, so the caller gets neither a result
                    // nor an error for it.
                    if (pages != null)
                    {
                        callback.Result(pages);
                    }
                },

                AsyncError = ex =>
                {
                    // Range fetch failures reach the caller as engine exceptions carrying a page
                    // range error.
                    var engineException = GetEngineException(ex, getPageRangeErrorBuilder);
                    callback.AsyncError(engineException);
                }
            };

            this._reportProcessor.GetPageRange(range, getPageRangeCallback);
        }
        #endregion
    }
}
