/*
 * Declares the operations of a report processor: starting and cancelling processing, asking about
 * its state, fetching pages, fragments and parameter values, repaginating and closing. Most
 * operations hand their result to an IAsyncReportProcessorAction callback instead of returning it,
 * while a few also have a direct form. The events announce the stages of processing and each page
 * as it becomes available.
 */
using System;
using System.Collections.Generic;
using Synetors.Reports.Client;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Turns a report definition and its data into pages and fragments, and reads them back. The
    /// local processor and the viewer's local and server adapters offer it.
    /// </summary>
    internal interface IReportProcessor
    {
        event EventHandler<ReportProcessorEventArgs> ProcessReportStarted;

        event EventHandler<ReportProcessorEventArgs> ProcessReportCompleted;

        event EventHandler<ReportProcessorEventArgs> CancelProcessingCompleted;

        event EventHandler<ReportProcessorEventArgs> RepaginationCompleted;

        event EventHandler<PageAvailableEventArgs> PageAvailable;

        Report ReportDefinition { get; }

        /// <summary>
        /// Parameters are passed as string keys with string values. Only this overload reports an
        /// int result to a callback.
        /// </summary>
        void ProcessReport(IDictionary<string, string> parameters, PageSettingsData pageSettingsData, IAsyncReportProcessorAction<int> callback);

        void ProcessReport(IDictionary<string, string> parameters, PageSettingsData pageSettingsData);

        void CancelProcessing(bool cleanReportResources, IAsyncReportProcessorAction<bool> callback);

        void HasEndedProcessing(IAsyncReportProcessorAction<bool> callback);

        bool HasEndedProcessing();

        /// <summary>
        /// The end of repagination can only be asked for directly, since this query has no callback
        /// form.
        /// </summary>
        bool HasEndedRepaginating();

        void HasEndedCancelProcessing(IAsyncReportProcessorAction<bool> callback);

        void GetPage(int pageNumber, IAsyncReportProcessorAction<Page> callback);

        void GetPageRange(string range, IAsyncReportProcessorAction<IEnumerable<Page>> callback);

        void GetFragments(IAsyncReportProcessorAction<IEnumerable<Fragment>> callback);

        void PageCount(IAsyncReportProcessorAction<int> callback);

        void Repaginate(PageSettingsData pageSettingsData, IAsyncReportProcessorAction<int> callback);

        void GetParametersValues(IDictionary<string, string> selectedParametersValues, IAsyncReportProcessorAction<IEnumerable<Parameter>> callback);

        void CloseProcessor();
    }
}
