/*
 * Resolves the bindings of labels, images and charts in one section as a post-processing pass for
 * non-paged output. The constructor builds a parse evaluation context for the report, pins its
 * page globals to a single page, marks it as post-processing and wraps it in a BindingManager that
 * every handler shares. The parameterless VisitEnter starts the pass by handing the stored section
 * to a VisitedBase built over this visitor. Of the typed Enter and Leave handlers, only those for
 * labels, images and charts do any work; the rest are empty.
 */
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// This is a vistor for post procecessing step that will be invoked after the main visitor is ended
    /// It will resolve the bindings for the report items in the nonpaged format
    /// </summary>
    internal class NonPagedPostProcessorVisitor : IReportItemVisitor
    {
        /// <summary>
        /// Built once in the constructor and reused for every binding resolution, so settings made
        /// there apply to all items in the section.
        /// </summary>
        private readonly IEvaluationContext _evaluationContext;
        private readonly BindingManager _bindingManager;
        /// <summary>
        /// The only section this pass walks; it is fixed at construction rather than taken from any
        /// Visit argument.
        /// </summary>
        private readonly Section _section;

        public NonPagedPostProcessorVisitor(Report report, Section section)
        {
            // Both arguments are checked before any context is built, so a null report or section
            // fails here rather than part way through the visit.
            DataContract.NotNull(report, "report");
            DataContract.NotNull(section, "section");
            IEvaluationContextFactory evalutationContextFactory = new EvaluationContextFactory();
            _evaluationContext = evalutationContextFactory.GetParseContext(report, new ReflectionTypeFactory(), false);
            // Non-paged output is treated as one page of one, so expressions that read the current
            // page or the page count resolve to 1.
            _evaluationContext.Globals.CurrentPage = 1;
            _evaluationContext.Globals.TotalPages = 1;
            // Set before the BindingManager is created, so the manager receives a context that is
            // already fully configured.
            _evaluationContext.IsInPostProcessingStep = true;
            _bindingManager = new BindingManager(_evaluationContext);
            _section = section;
        }
        #region IReportItemVisitor Members

        #region Scenario: Entering Fragment

        public void VisitEnter(Fragment reportItem)
        {
        }

        #endregion

        #region Scenario: Leaving Fragment

        public void VisitLeave(Fragment reportItem)
        {
        }

        #endregion

        #region Scenario: Entering Page

        public void VisitEnter(Page reportItem)
        {
        }

        #endregion

        #region Scenario: Leaving Page

        public void VisitLeave(Page reportItem)
        {
        }

        #endregion

        #region Scenario: Entering Section

        public void VisitEnter(Section reportItem)
        {
        }

        #endregion

        #region Scenario: Leaving Section

        public void VisitLeave(Section reportItem)
        {
        }

        #endregion

        #region Scenario: Entering Label

        public void VisitEnter(Label reportItem)
        {
            // Labels, images and charts are the only item kinds whose bindings this pass resolves,
            // and each of them makes this same call with true.
            _bindingManager.ResolveBindings(reportItem, true);
        }

        #endregion

        #region Scenario: Leaving Label

        public void VisitLeave(Label reportItem)
        {
        }

        #endregion

        #region Scenario: Entering Table

        public void VisitEnter(Table reportItem)
        {
        }

        #endregion

        #region Scenario: Leaving Table

        public void VisitLeave(Table reportItem)
        {
        }

        #endregion

        #region Scenario: Entering TableRecord

        public void VisitEnter(TableRecord reportItem)
        {
        }

        #endregion

        #region Scenario: Leaving TableRecord

        public void VisitLeave(TableRecord reportItem)
        {
        }

        #endregion

        #region Scenario: Entering TableRecordField

        public void VisitEnter(TableRecordField reportItem)
        {
        }

        #endregion

        #region Scenario: Leaving TableRecordField

        public void VisitLeave(TableRecordField reportItem)
        {
        }

        #endregion

        #region Scenario: Entering Image

        public void VisitEnter(Image reportItem)
        {
            _bindingManager.ResolveBindings(reportItem, true);
        }

        #endregion

        #region Scenario: Leaving Image

        public void VisitLeave(Image reportItem)
        {
        }

        #endregion

        #region Scenario: Entering HorizontalLine

        public void VisitEnter(HorizontalLine reportItem)
        {
        }

        #endregion

        #region Scenario: Leaving HorizontalLine

        public void VisitLeave(HorizontalLine reportItem)
        {
        }

        #endregion

        #region Scenario: Entering Chart

        public void VisitEnter(Chart reportItem)
        {
            _bindingManager.ResolveBindings(reportItem, true);
        }

        #endregion

        #region Scenario: Leaving Chart

        public void VisitLeave(Chart reportItem)
        {
        }

        #endregion
        #endregion

        #region Scenario: Entering Report

        /// <summary>
        /// The report-level entry ignores the rest of the report and walks only _section. It
        /// returns once the section has been visited, so any resolution triggered by the handlers
        /// has run by then.
        /// </summary>
        public void VisitEnter()
        {
            IVisited visited = new VisitedBase(this);
            visited.Accept(_section);
        }

        #endregion

        #region Scenario: Leaving Report

        public void VisitLeave()
        {
		}

		#endregion

        #region IReportItemVisitor Members


        /// <summary>
        /// Gets or sets the provider which is used to determine if the export is canceled
        /// by the user.
        /// </summary>
        public IReportItemVisitorCancelationProvider CancelationProvider { get; set; }

        #endregion

    }
}
