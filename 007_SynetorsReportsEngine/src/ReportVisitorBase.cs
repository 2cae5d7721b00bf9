#region Using namespaces

using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Synetors.Reports.Logging;

#endregion

namespace Synetors.Reports.Engine
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// Defines the base class for other report visitors that has to send visiting events to the 
    /// document (IDocument).
    /// </summary>
    internal abstract class ReportVisitorBase : IReportItemVisitorWithTotalPages
    {
        #region Protected properties

        /// <summary>
        /// Defines the interface to send events to the exporter.
        /// </summary>
        protected readonly IReportExporterEventsNotifier ExporterEventsNotifier;

        /// <summary>
        /// Defines the report processor for this report visitor. IReportProcessor gets the 
        /// pages from the ReportProcessor in a paged fashion or the resource bundle in a non paged fashion.
        /// </summary>
        protected readonly IReportProcessor ReportProcessor;

        /// <summary>
        /// Defines the document where the items will be rendered by the BeginRender or EndRender methods.
        /// </summary>
        protected readonly IDocument Document;
        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ReportVisitorBase class.
        /// </summary>
        /// <param name="reportProcessor">The report processor used to create all the pages 
        /// or the resource bundle of non-paged controls.</param>
        /// <param name="document">An IDocument object where the report items will be rendered.</param>
        /// <param name="exporterEventsNotifier">An object that supports the sending of events
        /// to the exporter.</param>
        protected ReportVisitorBase(IReportProcessor reportProcessor, IDocument document, 
            IReportExporterEventsNotifier exporterEventsNotifier)
        {
            // Nothing is null-checked here; the visit methods only Debug.Assert on Document, so a
            // null document fails on first use in release builds.
            this.ReportProcessor = reportProcessor;
            this.Document = document;
            this.ExporterEventsNotifier = exporterEventsNotifier;
        }
        #endregion

        #region Abstract members

        /// <summary>
        /// Called when Report Visitor is entering in a Report.
        /// </summary>
        public abstract void VisitEnter();

        /// <summary>
        /// Called when Report Visitor is leaving in a Report.
        /// </summary>
        public abstract void VisitLeave();
        #endregion

        #region Protected virtual members

        /// <summary>
        /// To be implemented by sibling classes, so they can determine how to 
        /// visit the report and render the report items.
        /// </summary>
        /// <param name="visited">The IVisited interface to visit the report items.</param>
        protected virtual void VisitReport(IVisited visited)
        {
            // Export runs only after processing has finished; calling it earlier throws instead of
            // waiting.
            if (!ReportProcessor.HasEndedProcessing())
                throw new InternalEngineException(SR.ScenarioNotImplementedErrorMsg);
            // Requests every page in one range. With TotalPages = 12 this asks for "1-12";
            // TotalPages must be set before VisitEnter, or the range becomes "1-0".
            string pageRange = string.Format(
                CultureInfo.InvariantCulture,
                "1-{0}", TotalPages); 

            // The processor returns pages through a callback, so the calling thread blocks on this
            // event until ExportPages signals it.
            using (ManualResetEvent doneVisiting = new ManualResetEvent(false))
            {
                var action = new AsyncReportProcessorAction<IEnumerable<Page>>()
                    {
                        Result = pages => ExportPages(visited, doneVisiting, pages, TotalPages),
                        // just rethrow
                        AsyncError = ex => { throw ex; }
                    };

                ReportProcessor.GetPageRange(pageRange, action);
                // Blocks with no timeout. Every exit from ExportPages must call Set, or this
                // thread hangs.
                doneVisiting.WaitOne();
            }
        }

        /// <summary>
        /// Sends each page to the document in order and reports progress after each one.
        /// Cancellation is checked only after a page has been fully rendered.
        /// </summary>
        private void ExportPages(IVisited visited, ManualResetEvent doneVisiting, IEnumerable<Page> pages, int pageCount)
        {
            // A null result still releases the waiting thread; no pages are exported and no
            // progress is reported.
            if (pages == null)
            {
                doneVisiting.Set();
                return;
            }
            ILogger logger = LogManager.GetLogger(new string[] {"Engine", "Export"});
            int pageCounter = 0;
            foreach (Page page in pages)
            {
                logger.InfoFormatted(LogSR.ReportVisitorBase_ExportingPage, page);
                // Send this page (visitor) to the paged document (IDocument).
                visited.Accept(page);
                if (CancelationProvider != null)
                {
                    if (CancelationProvider.Canceled)
                    {
                        // On cancel, the page just rendered is not counted in progress, and the
                        // remaining pages are skipped.
                        break;
                    }
                    else
                    {
                        ExporterEventsNotifier.NotifyExportProgress(++pageCounter, pageCount, false);
                    }
                }
                else
                {
                    // Without a cancellation provider, every page is reported. With 12 pages,
                    // progress goes 1/12 through 12/12.
                    ExporterEventsNotifier.NotifyExportProgress(++pageCounter, pageCount, false);
                }
            }
            // Also reached after a cancel, so VisitReport always returns.
            doneVisiting.Set();
        }
        #endregion
        #region IReportItemVisitor Members

        #region Scenario: Entering Page

        /// <summary>
        /// Receives the Enter events from the Page.
        /// </summary>
        /// <param name="page">Page object that called this method.</param>
        public virtual void VisitEnter(Page page)
        {
            // Each Enter/Leave pair maps to BeginRender/EndRender on the document, so the document
            // sees a properly nested sequence of calls.
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(page);
        }

        #endregion
        #region Scenario: Leaving Page

        /// <summary>
        /// Receives the Leave events from the Page.
        /// </summary>
        /// <param name="page">Page object that called this method.</param>
        public virtual void VisitLeave(Page page)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            this.Document.EndRender(page);
        }

        #endregion
        #region Scenario: Entering Section

        /// <summary>
        /// Receives the Enter events from the Section.
        /// </summary>
        /// <param name="section">Section object that called this method.</param>
        public virtual void VisitEnter(Section section)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(section);
        }

        #endregion

        #region Scenario: Leaving Section

        /// <summary>
        /// Receives the Leave events from the Section.
        /// </summary>
        /// <param name="section">Section object that called this method.</param>
        public virtual void VisitLeave(Section section)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(section);
        }
        #endregion
        #region Scenario: Entering Label

        /// <summary>
        /// Receives the Enter events from the Label.
        /// </summary>
        /// <param name="label">Label object that called this method.</param>
        public virtual void VisitEnter(Label label)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(label);
        }

        #endregion

        #region Scenario: Leaving Label

        /// <summary>
        /// Receives the Leave events from the Label.
        /// </summary>
        /// <param name="label">Label object that called this method.</param>
        public virtual void VisitLeave(Label label)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(label);
        }
        #endregion
        #region Scenario: Entering Table

        /// <summary>
        /// Receives the Enter events from the Table.
        /// </summary>
        /// <param name="table">Table object that called this method.</param>
        public virtual void VisitEnter(Table table)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(table);
        }

        #endregion

        #region Scenario: Leaving Table

        /// <summary>
        /// Receives the Leave events from the Table.
        /// </summary>
        /// <param name="table">Table object that called this method.</param>
        public virtual void VisitLeave(Table table)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(table);
        }
        #endregion
        #region Scenario: Entering TableRecord

        /// <summary>
        /// Receives the Enter events from the TableRecord.
        /// </summary>
        /// <param name="tableRecord">TableRecord object that called this method.</param>
        public virtual void VisitEnter(TableRecord tableRecord)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(tableRecord);
        }

        #endregion

        #region Scenario: Leaving TableRecord

        /// <summary>
        /// Receives the Leave events from the TableRecord.
        /// </summary>
        /// <param name="tableRecord">TableRecord object that called this method.</param>
        public virtual void VisitLeave(TableRecord tableRecord)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(tableRecord);
        }
        #endregion
        #region Scenario: Entering TableRecordField

        /// <summary>
        /// Receives the Enter events from the TableRecordField.
        /// </summary>
        /// <param name="tableRecordField">TableRecordField object that called this method.</param>
        public virtual void VisitEnter(TableRecordField tableRecordField)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(tableRecordField);
        }

        #endregion

        #region Scenario: Leaving TableRecordField

        /// <summary>
        /// Receives the Leave events from the TableRecordField.
        /// </summary>
        /// <param name="tableRecordField">TableRecordField object that called this method.</param>
        public virtual void VisitLeave(TableRecordField tableRecordField)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(tableRecordField);
        }
        #endregion
        #region Scenario: Entering Image

        /// <summary>
        /// Receives the Enter events from the Image.
        /// </summary>
        /// <param name="image">Image object that called this method.</param>
        public virtual void VisitEnter(Image image)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(image);
        }

        #endregion

        #region Scenario: Leaving Image

        /// <summary>
        /// Receives the Leave events from the Image.
        /// </summary>
        /// <param name="image">Image object that called this method.</param>
        public virtual void VisitLeave(Image image)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(image);
        }
        #endregion
        #region Scenario: Entering HorizontalLine

        /// <summary>
        /// Receives the Enter events from the HorizontalLine.
        /// </summary>
        /// <param name="horizontalLine">HorizontalLine object that called this method.</param>
        public virtual void VisitEnter(HorizontalLine horizontalLine)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(horizontalLine);
        }

        #endregion

        #region Scenario: Leaving HorizontalLine

        /// <summary>
        /// Receives the Leave events from the HorizontalLine.
        /// </summary>
        /// <param name="horizontalLine">HorizontalLine object that called this method.</param>
        public virtual void VisitLeave(HorizontalLine horizontalLine)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(horizontalLine);
        }
        #endregion

        #region Scenario: Entering Chart

        /// <summary>
        /// Receives the Enter events from the Chart.
        /// </summary>
        /// <param name="chart">Chart object that called this method.</param>
        public void VisitEnter(Chart chart)
        {
            // Chart and Fragment handlers are not virtual, so subclasses cannot override them the
            // way they can the other item types.
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(chart);
        }

        #endregion

        #region Scenario: Leaving Chart

        /// <summary>
        /// Receives the Leave events from the Chart.
        /// </summary>
        /// <param name="chart">Chart object that called this method.</param>
        public void VisitLeave(Chart chart)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(chart);
        }
        #endregion
        
        #region Scenario: Entering Fragment

        /// <summary>
        /// Receives the Enter events from the Fragment.
        /// </summary>
        /// <param name="fragment">Fragment object that called this method.</param>
        public void VisitEnter(Fragment fragment)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.BeginRender(fragment);
        }

        #endregion

        #region Scenario: Leaving Fragment

        /// <summary>
        /// Receives the Leave events from the Fragment.
        /// </summary>
        /// <param name="fragment">Fragment object that called this method.</param>
        public void VisitLeave(Fragment fragment)
        {
            Debug.Assert(this.Document != null, "this.Document != null");
            Document.EndRender(fragment);
        }
        #endregion
        #endregion

        #region IReportItemVisitor Members
        /// <summary>
        /// Gets or sets the provider which is used to determine if the export is canceled
        /// by the user.
        /// </summary>
        public IReportItemVisitorCancelationProvider CancelationProvider { get; set; }
        #endregion
        #region IReportItemVisitorWithTotalPages Members

        /// <summary>
        /// Used both to build the requested page range and as the denominator for progress.
        /// </summary>
        public int TotalPages { get; set; }


        #endregion
    }
}
