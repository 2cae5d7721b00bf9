using System;
using System.Collections.Generic;
using Synetors.Reports.Instance;
using Synetors.Reports.Engine;
using Synetors.Reports.Client;
using System.Reflection;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Holds one processing session; the results of page, parameter and count requests arrive
    /// through callbacks, not return values.
    /// </summary>
    internal interface IProcessingSessionStateMachine
    {
        Synetors.Reports.Report ReportDefinition
        {
            get;
            set;
        }
        /// <summary>
        /// Chooses between local and remote processing, which decides whether ServerUri is needed.
        /// </summary>
        Synetors.Reports.Engine.ReportProcessingMode ProcessingMode
        {
            get;
            set;
        }
        System.Uri DefinitionUri
        {
            get;
            set;
        }
        /// <summary>
        /// Used for the remote processing service; it has no role when rendering locally.
        /// </summary>
        System.Uri ServerUri
        {
            get;
            set;
        }
        /// <summary>
        /// Parameter names map to their values as strings.
        /// </summary>
        IDictionary<string, string> SelectedParameterValues
        {
            get;
            set;
        }
        /// <summary>
        /// Has no setter, so callers can only read the render state, never force it.
        /// </summary>
        bool RenderInProgress { get; }
        IEnumerable<Synetors.Reports.EmbeddedImage> EmbeddedImages { get; }

        /// <summary>
        /// Occurs when new page was prepared and is available for usage.
        /// </summary>
        event EventHandler<ProcessingSessionPageAvailableEventArgs> PageAvailable;

        /// <summary>
        /// Occurs when processing completed.
        /// </summary>
        event EventHandler<ReportProcessorEventArgs> ProcessingCompleted;

        /// <summary>
        /// Occurs when repaginating completed.
        /// </summary>
        event EventHandler<ReportProcessorEventArgs> RepaginatingCompleted;

        /// <summary>
        /// Occurs when processing was cancelled.
        /// </summary>
        event EventHandler<ReportProcessorEventArgs> CancelProcessingCompleted;

        /// <summary>
        /// Occurs when print started.
        /// </summary>
        event EventHandler<PrintServiceStartedEventArgs> PrintStarted;

        /// <summary>
        /// Occurs when print finished.
        /// </summary>
        event EventHandler<PrintServiceFinishedEventArgs> PrintFinished;

        /// <summary>
        /// Occurs when a page was prepared for print.
        /// </summary>
        event EventHandler<PrintServicePageReadyEventArgs> PageReady;

        /// <summary>
        /// Occurs when print dialog opened.
        /// </summary>
        event EventHandler<System.EventArgs> PrintDialogOpened;

        /// <summary>
        /// Occurs when print dialog closed.
        /// </summary>
        event EventHandler<PrintServicePrintDialogClosedEventArgs> PrintDialogClosed;

        /// <summary>
        /// Occurs when print preparing started.
        /// </summary>
        event EventHandler<PrintServicePreparingStartedEventArgs> PrintPreparingStarted;

        /// <summary>
        /// Occurs when print preparing completed, failed, or was canceled.
        /// </summary>
        event EventHandler<PrintServicePreparingFinishedEventArgs> PrintPreparingFinished;

        /// <summary>
        /// Returns a bool instead of throwing, so callers must check it before calling
        /// ProcessReport.
        /// </summary>
        bool CreateProcessor(IRenderingEngineFactory renderingEngineFactory, IEnumerable<IExternalDataSource> externalDataSources, Synetors.Reports.Report reportDefinition, Assembly reportAssembly);

        /// <summary>
        /// Starts the processing state machine using the data provided at construction.
        /// Events indicating state changes should be handled.
        /// </summary>
        void ProcessReport(PageSettingsData pageSettingsData);

        /// <summary>
        /// Gets the page interface at specified page number.
        /// </summary>
        /// <param name="pageNumber">The number of required page.</param>
        /// <param name="callback">The callback to invoke when the async operation has completed.</param>
        void GetPage(int pageNumber, IAsyncReportProcessorAction<Page> callback);

        /// <summary>
        /// Call this before Repaginate or Print to reject page settings that cannot be used.
        /// </summary>
        bool ValidPageSettings(PageSettingsData settings);

        /// <summary>
        /// Repaginates the report with specified page settings.
        /// </summary>
        /// <param name="pageSettingsData">The settings for repaginate.</param>
        void Repaginate(PageSettingsData pageSettingsData);

        /// <summary>
        /// Starts the print preparation process using the data provided at construction.
        /// </summary>
        void Print(PageSettingsData currentPageSettingsData);

        /// <summary>
        /// Cancels the preparation process for starting print process.
        /// </summary>
        void CancelPrinting();

        /// <summary>
        /// Closes current processing session.
        /// </summary>
        void Close();

        /// <summary>
        /// Determines whether current processing session was closed or current session was changed.
        /// </summary>
        /// <returns><c>true</c> if current session was changed; otherwise, <c>false</c>.</returns>
        bool HasEndedProcessing();

        /// <summary>
        /// Determines whether current repaginate session ended.
        /// </summary>
        /// <returns><c>true</c> if it ended; otherwise, <c>false</c>.</returns>
        bool HasEndedRepaginating();

        /// <summary>
        /// Gets the report exporter.
        /// </summary>
        /// <returns>Exporter</returns>
        IReportExporter GetReportExporter();

        /// <summary>
        /// Returns synchronously, unlike the page, parameter and count requests below.
        /// </summary>
        Synetors.Reports.PageSettings GetPageSettings();
        /// <summary>
        /// The result arrives through the action, so nothing is available when the call returns.
        /// </summary>
        void GetParametersValues(IDictionary<string, string> selectedParameterValues, IAsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>> action);
        /// <summary>
        /// The count arrives through the callback.
        /// </summary>
        void PageCount(IAsyncReportProcessorAction<int> callback);
    }
}
