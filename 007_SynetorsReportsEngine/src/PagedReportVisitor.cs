using System.ComponentModel.Composition;

namespace Synetors.Reports.Engine
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// This visitor is used to perform export for the paged reports. It uses the default visited object 
    /// which can visit report items (VisitedBase)
    /// </summary>
    [Export( typeof( IReportItemVisitor ) )]
    internal class PagedReportVisitor : ReportVisitorBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PagedReportVisitor class.
        /// </summary>
        /// <param name="reportProcessor">The report processor used to create all the pages 
        /// of a paged report.</param>
        /// <param name="document">An IDocument object where the report items will be rendered.</param>
        /// <param name="exporterEventsNotifier">An object that supports the sending of events
        /// to the exporter.</param>
        [ImportingConstructor]
        public PagedReportVisitor( IReportProcessor reportProcessor, IDocument document, 
            IReportExporterEventsNotifier exporterEventsNotifier )
            : base( reportProcessor, document, exporterEventsNotifier )
        {
        }
        #endregion // Constructor

        #region Base class overrides

        public override void VisitEnter()
        {
            // The default VisitedBase walk is used, with pages coming from the base VisitReport.
            VisitReport( new VisitedBase( this ) );
        }

        public override void VisitLeave()
        {
        }
        #endregion
    }
}
