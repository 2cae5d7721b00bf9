/*
 * Turns a report definition into an instance model by processing its sections in a fixed order and
 * adding the resulting instance sections to the fragments manager. That order is report header,
 * page header, either the detail section or a group traversal driven by the report's data source,
 * page footer, and report footer. Each fragment the manager adds raises an event that this builder
 * forwards to the paginator, and each page the paginator creates is re-raised through
 * PageCreatedHandler. BuildInit must run before any section is built, because it subscribes these
 * handlers and creates the item processor host. BuildDone unsubscribes the handlers and releases
 * the data sources. The shared cancelation status is checked between steps, so a canceled build
 * stops early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Engine.Pagination;
using Synetors.Reports.Instance;
using Synetors.Reports.Logging;
using Synetors.Reports.Client;

namespace Synetors.Reports.Engine.Processing
{
    internal class ReportInstanceModelBuilder : IReportInstanceModelBuilder
    {
        #region privates Fields

        /// <summary>
        /// One logger under the "Engine" name, shared by every builder instance.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger("Engine");

        private readonly IReportInstanceSession _reportInstanceSession;
        private readonly Expressions.IEvaluationContext _dataEvaluationContext;
        private readonly IReportDataSourceManager _dataSourceManager;
        private readonly ISerializedDataSourcesManager _serializedDataSourcesManager;
        private readonly IMappedImagesManager _mappedImagesManager;
        private readonly IFragmentsManager _fragmentsManager;
        private readonly IPagesManager _pagesManager;
        private readonly FragmentsPaginator _fragmentsPaginator;
        private readonly IPlanner _planner;
        /// <summary>
        /// Root of the pending-member chain that the group traversal walks. It is built from the
        /// definition's top-level groups and the ordered section list.
        /// </summary>
        private readonly IPendingMember<ReportSection> _rootMember;
        /// <summary>
        /// Built once in the constructor in this order: report header, group headers, detail, group
        /// footers, report footer. PendingMember.Refill reads it to sort sections by group.
        /// </summary>
        private readonly IList<ReportSection> _orderedReportSectionsList;
        private readonly CancelationStatus _cancelationStatus;

        /// <summary>
        /// Created in BuildInit and set to null in BuildDone, so sections can only be built between
        /// those two calls.
        /// </summary>
        private IReportItemProcessorHost _reportItemProcessorHost;
        /// <summary>
        /// Non-null only when the definition names a data source, and only between BuildInit and
        /// BuildDone. IsADataBoundedReport is decided by this alone.
        /// </summary>
        private GroupTraversal<ReportSection> _groupTraversal;
        #endregion

        #region Events

        /// <summary>
        /// Raised with a null sender, once for each page the paginator reports as created.
        /// </summary>
        public event EventHandler<PageAvailableEventArgs> PageCreatedHandler;

        #endregion

        #region Constructors (1)

        /// <summary>
        /// pageSettingsData is optional. When it is null, the paginator keeps whatever page
        /// settings it gets from the report definition.
        /// </summary>
        public ReportInstanceModelBuilder(IReportInstanceSession reportInstanceSession, IReportDataSourceManager dataSourceManager, IPlanner planner, Expressions.IEvaluationContext dataEvaluationContext, CancelationStatus cancelationStatus, PageSettingsData pageSettingsData)
        {
            DataContract.NotNull(reportInstanceSession, "reportInstanceSession");
            DataContract.NotNull(planner, "planner");
            DataContract.NotNull(dataEvaluationContext, "dataEvaluationContext");
            DataContract.NotNull(dataSourceManager, "dataSourceManager");
            DataContract.NotNull(cancelationStatus, "cancelationStatus");
            ReportDefinition = reportInstanceSession.ReportDefinition;
            _dataSourceManager = dataSourceManager;
            _planner = planner;
            _dataEvaluationContext = dataEvaluationContext;
            _reportInstanceSession = reportInstanceSession;
            _serializedDataSourcesManager = _reportInstanceSession.SerializedDataSourcesManager;
            _mappedImagesManager = _reportInstanceSession.MappedImagesManager;
            _fragmentsManager = _reportInstanceSession.FragmentsManager;
            _pagesManager = _reportInstanceSession.PagesManager;
            _cancelationStatus = cancelationStatus;
            // ReportDefinition must already be assigned here because GetOrderedReportSectionsList
            // reads it. The list must exist before the PendingMember is created, because that
            // constructor's Refill iterates over it.
            _orderedReportSectionsList = GetOrderedReportSectionsList();
            _rootMember = new PendingMember(ReportDefinition.Groups, _orderedReportSectionsList);
            _fragmentsPaginator = new FragmentsPaginator(_reportInstanceSession.ReportDefinition, _fragmentsManager, _pagesManager, _cancelationStatus);
            _fragmentsPaginator.DebugMode = false;
            if(pageSettingsData!=null)
                _fragmentsPaginator.PageSettings = pageSettingsData.ToPageSettings();
        }

        #endregion

        #region Properties (14)

        private Report ReportDefinition
        {
            get;set;
        }

        /// <summary>
        /// Returns null when the definition has no such section. BuildSection and
        /// BuildHeaderAndFooter both treat null as nothing to build.
        /// </summary>
        private ReportSection ReportHeader
        {
            get
            {
                return ReportDefinition.Sections.OfType<ReportHeaderSection>().FirstOrDefault();
            }
        }

        private ReportSection ReportFooter
        {
            get
            {
                return ReportDefinition.Sections.OfType<ReportFooterSection>().FirstOrDefault();
            }
        }

        private ReportSection ReportBody
        {
            get
            {
                return ReportDefinition.Sections.OfType<DetailSection>().FirstOrDefault();
            }
        }

        private PageSection PageHeader
        {
            get
            {
                return ReportDefinition.Sections.OfType<PageHeaderSection>().FirstOrDefault();
            }
        }

        private PageSection PageFooter
        {
            get
            {
                return ReportDefinition.Sections.OfType<PageFooterSection>().FirstOrDefault();
            }
        }

        private Margin Margins
        {
            get
            {
                return ReportDefinition.Margin;
            }
        }

        /// <summary>
        /// A null margin counts as 0, and negative margins are clamped to 0 so they can never widen
        /// the content area.
        /// </summary>
        private double MarginLeft
        {
            get
            {
                return Margins == null ? 0 : Math.Max(0, Margins.Left.InPixels);
            }
        }

        private double MarginRight
        {
            get
            {
                return Margins == null ? 0 : Math.Max(0, Margins.Right.InPixels);
            }
        }


        /// <summary>
        /// The design-surface width takes precedence over the oriented page width. For example, a
        /// width of 816 px with left and right margins of 48 px gives 816 - 48 - 48 = 720 px.
        /// </summary>
        private double ContentWidth
        {
            get
            {
                double width;

                if (ReportDefinition.DesignTimeSettings != null)
                {
                    width = ReportDefinition.DesignTimeSettings.DesignSurfaceWidth.InPixels;
                }
                else
                {
                    width = ReportDefinition.PageSettings.OrientedWidth.InPixels;
                }

                return width - MarginLeft - MarginRight;
            }
        }

        private bool ReportIsCanceled
        {
            get
            {
                return _cancelationStatus.IsCanceled;
            }
        }

        private bool IsADataBoundedReport
        {
            get
            {
                return (_groupTraversal != null);
            }
        }

        /// <summary>
        /// Valid only while _groupTraversal is non-null, which means inside the data-bound loop of
        /// BuildReport.
        /// </summary>
        private ReportSection CurrentTraversedSection
        {
            get
            {
                return _groupTraversal.CurrentRowMember;
            }
        }

        private Rectangle CurrentFragmentAvailableSpace
        {
            get
            {
                return _fragmentsManager.CurrentFragmentAvailableSpace;
            }
        }

        #endregion

        #region Methods (11)

        #region public methods (1)

        /// <summary>
        /// The page header is stored on the fragments manager and also added to the current
        /// fragment before the body. The page footer is added only after the body. An
        /// InternalEngineException is logged and rethrown unchanged. Any other exception is wrapped
        /// in an InternalProcessorException whose message comes from a high-severity engine error.
        /// BuildDone is skipped when an exception escapes.
        /// </summary>
        public void BuildReport()
        {
            try
            {
                Logger.LogEvent(LogLevel.Debug, LogSR.ReportInstanceModelBuilder_BuildReportStart);
                BuildInit();
                BuildSection(ReportHeader);
                Instance.Section pageHeader = _fragmentsManager.PageHeader = BuildHeaderAndFooter(PageHeader);
                Instance.Section pageFooter = _fragmentsManager.PageFooter = BuildHeaderAndFooter(PageFooter);
                AddHeaderAndFooter(pageHeader);
                if (IsADataBoundedReport)
                {
                    // Each successful traversal step makes a new row member current, and that
                    // section is built. The loop ends when the traversal has no further step or
                    // the build is canceled.
                    while (!ReportIsCanceled && TraverseToNextSection())
                        BuildSection(CurrentTraversedSection);
                }
                else
                    BuildSection(ReportBody);
                AddHeaderAndFooter(pageFooter);
                BuildSection(ReportFooter);
                BuildDone();
                Logger.LogEvent(LogLevel.Debug, LogSR.ReportInstanceModelBuilder_BuildReportEnd);
            }
            catch (InternalEngineException ie)
            {
                Logger.Error(LogSR.ReportInstanceModelBuilder_InternalEngineException, ie);
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(LogSR.ReportInstanceModelBuilder_Exception, e);
                var err = new ReportItemProcessorEngineError(ReportDefinition, ErrorSeverity.High);
                throw new InternalProcessorException(err.Message, e);
            }
        }

        #endregion

        #region private methods (10)
        /// <summary>
        /// Handlers are attached before the host exists and before any section is processed, so the
        /// paginator sees every fragment from the first one on.
        /// </summary>
        private void BuildInit()
        {
            _fragmentsPaginator.PageCreatedHandler += OnPageCreated;
            _fragmentsPaginator.LastPageCreatedHandler += OnLastPageCreated;
            _fragmentsManager.FragmentAddedHanlder += OnFragmentAdded;

            _reportItemProcessorHost =
                new ReportItemProcessorHost(ReportDefinition, _dataEvaluationContext, _planner, _fragmentsManager,
                                            _dataSourceManager, _mappedImagesManager, _serializedDataSourcesManager, _reportInstanceSession.ReportStorage, _reportInstanceSession.IsServerProcessing);

            if(!string.IsNullOrEmpty(ReportDefinition.DataSourceName))
            {
                IDataSourceCursor cursor = _reportItemProcessorHost.GetReportDataSourceCursor(ReportDefinition);
                // Preview traversal is enabled only when the planner is not in invoice mode.
                bool usePreiview = !_planner.IsInvoiceMode;
                _groupTraversal = new GroupTraversal<ReportSection>(cursor, _rootMember, usePreiview);
                // The report-level accessor is built on the planner's data source for the
                // definition, with a null parent cursor.
                _dataEvaluationContext.DataSourceAccessor = new Expressions.ReportDataSourceAccessor(_planner.GetDataSourceFor(ReportDefinition, null).GetCursor(), _dataSourceManager);
            }
        }

        /// <summary>
        /// Finish is skipped on cancelation. The unsubscription, the ProcessingFinished flag and
        /// the data source cleanup still run. Nulling _groupTraversal makes IsADataBoundedReport
        /// false again.
        /// </summary>
        void BuildDone()
        {
            if(!_cancelationStatus.IsCanceled)
                _fragmentsManager.Finish();

            _fragmentsManager.FragmentAddedHanlder -= OnFragmentAdded;
            _fragmentsPaginator.PageCreatedHandler -= OnPageCreated;
            _fragmentsPaginator.LastPageCreatedHandler -= OnLastPageCreated;
            _reportInstanceSession.ProcessingFinished = true;
            _reportItemProcessorHost.RemoveDataSource(ReportDefinition);
            _dataSourceManager.RemoveReportDataSources();
            _reportItemProcessorHost = null;
            _groupTraversal = null;
        }

        /// <summary>
        /// Returns null when the section is missing, hidden or canceled, or when processing or
        /// measuring leaves it invisible. Processing gets a space as wide as ContentWidth and as
        /// tall as the section's design height.
        /// </summary>
        Instance.Section BuildHeaderAndFooter(PageSection pageSection)
        {
            if (pageSection == null || !pageSection.Visible || ReportIsCanceled)
                return null;

            var space = new Rectangle
                            {
                                Right = ContentWidth,
                                Height = pageSection.Height.InPixels
                            };

            var processor = new Controls.SectionProcessor(pageSection, _reportItemProcessorHost, _cancelationStatus);
            var pageSectionItem = processor.ProcessItem(space) as Instance.Section;

            if(pageSectionItem==null)
                return null;

            var measurer = new Controls.SectionMeasurer(pageSectionItem, new Instance.TextMeasurer());
            var mre = new System.Threading.ManualResetEvent(false);

            // Measuring runs on the dispatcher
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    try
                    {
                        measurer.MeasureAndRelayout();
                    }
                    finally
                    {
                        mre.Set();
                    }
                });

            // Wait for the measuring to finish
            mre.WaitOne();

            // Writes the measured visibility back into the definition's section, so later readers
            // of pageSection.Visible see the result of processing.
            pageSection.Visible = pageSectionItem.Visible;
            if(!pageSectionItem.Visible)
                return null;

            // After measuring and relayout, both heights are forced back to the design height, so
            // page headers and footers keep a fixed height on every page.
            pageSectionItem.SafeHeight = pageSectionItem.HeightInPx = pageSection.Height.InPixels;
            pageSectionItem.BelongsToPageHeader = pageSection is PageHeaderSection;
            pageSectionItem.BelongsToPageFooter = pageSection is PageFooterSection;
            
            return pageSectionItem;
        }

        /// <summary>
        /// Page headers and footers are added with canSplit set to true. Null or invisible
        /// instances are ignored.
        /// </summary>
        void AddHeaderAndFooter(Instance.Section instance)
        {
            if (instance == null || !instance.Visible)
                return;

            _fragmentsManager.AddToCurrentFragment(instance, true);
        }


        /// <summary>
        /// Calls ProcessItem repeatedly, each time with the space left in the current fragment. It
        /// stops once the processor reports BLOCKED or FINISHED, or the build is canceled.
        /// </summary>
        void BuildSection(ReportSection reportSection)
        {
            if (reportSection == null || ReportIsCanceled)
                return;

            var processor = new Controls.SectionProcessor(reportSection, _reportItemProcessorHost, _cancelationStatus);

            while (!ReportIsCanceled && (processor.ProcessingStatus != ProcessingStatus.BLOCKED && processor.ProcessingStatus != ProcessingStatus.FINISHED))
            {
                var sectionItem = processor.ProcessItem(CurrentFragmentAvailableSpace) as Instance.Section;

                if (sectionItem != null)
                {
                    // Items with zero height and invisible items are dropped and never reach a
                    // fragment.
                    if (sectionItem.HeightInPx > 0 && sectionItem.Visible)
                    {
                        // Splitting is allowed in three cases: the item is already a split piece,
                        // it would reach or exceed the maximum fragment height (for example 700 +
                        // 150 >= 800), or a report header or footer processor has become BLOCKED.
                        var canSplit = sectionItem.SplittedItem ||
                            _fragmentsManager.CurrentFragmentHeight + sectionItem.HeightInPx >= _fragmentsManager.MaximumFragmentHeight ||
                            (processor.ProcessingStatus == ProcessingStatus.BLOCKED && (reportSection is ReportHeaderSection || reportSection is ReportFooterSection));

                        _fragmentsManager.AddToCurrentFragment(sectionItem, canSplit);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the traversal has no more steps, which ends the data-bound loop in
        /// BuildReport.
        /// </summary>
        private bool TraverseToNextSection()
        {
            return _groupTraversal.DoNextTraverseStep();
        }

        private IList<ReportSection> GetOrderedReportSectionsList()
        {
            var sections = ReportDefinition.Sections;
            List<ReportSection> result = new List<ReportSection>();

            ReportHeaderSection reportHeader = sections.OfType<ReportHeaderSection>().FirstOrDefault();
            if (reportHeader != null) result.Add(reportHeader);

            // Group headers and group footers keep their relative order from the definition. Only
            // the first report header, detail and report footer are included.
            result.AddRange(sections.OfType<GroupHeaderSection>().Cast<ReportSection>());

            DetailSection reportBody = sections.OfType<DetailSection>().FirstOrDefault();
            if (reportBody != null) result.Add(reportBody);

            result.AddRange(sections.OfType<GroupFooterSection>().Cast<ReportSection>());

            ReportFooterSection reportFooter = sections.OfType<ReportFooterSection>().FirstOrDefault();
            if (reportFooter != null) result.Add(reportFooter);

            return result;
        }

        /// <summary>
        /// When the paginator reports the last page, the fragments manager is notified through
        /// Finished.
        /// </summary>
        private void OnLastPageCreated(object sender, PageAvailableEventArgs e)
        {
            _fragmentsManager.Finished();
        }

        private void OnPageCreated(object sender, PageAvailableEventArgs e)
        {
            if (PageCreatedHandler != null)
                PageCreatedHandler(null, e);
        }

        /// <summary>
        /// Each fragment is paginated as soon as it is added. The sender is cast to a Fragment, so
        /// a sender of another type arrives as null.
        /// </summary>
        private void OnFragmentAdded(object sender, FragmentAvailableEventArgs e)
        {
            _fragmentsPaginator.ProcessFragment(sender as Instance.Fragment, e.LastFragment);
        }

        #endregion

        #endregion

        #region Nested Classes

        /// <summary>
        /// Node of the pending-member chain. Each node holds the group headers, details and footers
        /// whose group name matches its group, and follows only the first child group, so the chain
        /// is linear. Child is hidden after MarkChildAsVisited until the next Refill.
        /// </summary>
        class PendingMember : IPendingMember<ReportSection>
        {
            readonly IList<ReportSection> _orderedReportSectionsList;
            bool _childVisited;
            IPendingMember<ReportSection> _child;

            /// <summary>
            /// Root node: Group is null, so Refill collects sections whose group name equals the
            /// empty string. Only the first top-level group becomes its child.
            /// </summary>
            public PendingMember(IEnumerable<Group> groups, IList<ReportSection> orderedReportSectionsList)
            {
                Headers = new List<ReportSection>();
                Details = new List<ReportSection>();
                Footers = new List<ReportSection>();
                Group = null;
                _orderedReportSectionsList = orderedReportSectionsList;
                Refill();

                foreach (Group childGroup in groups)
                {
                    Child = new PendingMember(_orderedReportSectionsList, childGroup);
                    break;
                }
            }

            PendingMember(IList<ReportSection> orderedReportSectionsList, Group group)
            {
                Headers = new List<ReportSection>();
                Details = new List<ReportSection>();
                Footers = new List<ReportSection>();
                Group = group;
                _orderedReportSectionsList = orderedReportSectionsList;
                Refill();

                foreach (Group childGroup in group.Children)
                {
                    Child = new PendingMember(_orderedReportSectionsList, childGroup);
                    break; // the first child only
                }
            }

            #region IPendingMember<ReportSection> Members

            public IList<ReportSection> Headers { get; private set; }

            public Group Group { get; private set; }

            public IList<ReportSection> Details { get; private set; }

            public IList<ReportSection> Footers { get; private set; }

            public IPendingMember<ReportSection> Child
            {
                get
                {
                    return _childVisited ? null : _child;
                }
                private set
                {
                    _child = value;
                }
            }

            public bool AreMembersEmpty
            {
                get
                {
                    return Headers.Count == 0 && Details.Count == 0 && Footers.Count == 0 && Child == null;
                }
            }

            /// <summary>
            /// Appends matching sections in ordered-list order, comparing group names
            /// case-insensitively. Report headers and footers never match because they are none of
            /// the three tested types. Then it recurses into the child.
            /// </summary>
            public void Refill()
            {
                foreach (ReportSection reportSection in _orderedReportSectionsList)
                {
                    string groupName = string.Empty;
                    if (Group != null)
                    {
                        groupName = Group.Name;
                    }

                    var groupHeader = reportSection as GroupHeaderSection;
                    var groupFooter = reportSection as GroupFooterSection;
                    var detail = reportSection as DetailSection;

                    if (groupHeader != null)
                    {
                        if (groupHeader.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                            Headers.Add(reportSection);
                    }
                    else if (groupFooter != null)
                    {
                        if (groupFooter.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                            Footers.Add(reportSection);
                    }
                    else if (detail != null && detail.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                        Details.Add(reportSection);
                }
                // The flag is reset before Child is read, because the Child getter returns null
                // while the flag is set and the recursive Refill would otherwise be skipped.
                _childVisited = false;
                if (Child != null)
                    Child.Refill();
            }

            public void MarkChildAsVisited()
            {
                _childVisited = true;
            }
            #endregion
        }

        #endregion
    }
}
