/*
 * Plans and serves the processed data sources that a report's data regions read. InitializePlanner
 * walks the report and the children of each section, builds each item's processing scheme through
 * the schema manager, records whether any table or chart series uses invoice mode, and asks the
 * data source manager for the sources behind external aggregates. GetDataSourceFor turns a
 * region's scheme into a tree of data requirements with parsed expressions, processes the region's
 * records with it, installs an accessor for the result on the shared data evaluation context and
 * caches the result by region and cursor location; the Remove members and GetDataSourceById work
 * on that cache.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Expressions;
using Synetors.Reports.Engine.Data;

#endregion


namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Provides methods for determining the required to run the report aggregates, filters and sorts and additional related methods.
    /// </summary>
    internal class Planner : IPlanner
    {
        /// <summary>
        /// Cache of processed data sources keyed by region object and cursor location; a null
        /// source can be stored too, and it is then returned from the cache instead of being
        /// computed again.
        /// </summary>
        private readonly IDictionary<DataCursorLocationHelper, IReportDataSource> _processedDataSourcesByLocation;
        private readonly Report _report;
        private readonly IReportDataSourceManager _reportDataSourceManager;
        private readonly IPlanSchemaManager _planSchemaManager;
        private readonly IEvaluationContext _dataEvaluationContext;
        //Use a specialized evaluation context for creating the expression objects
        private readonly IEvaluationContext _parserEvaluationContext;
        private readonly CancelationStatus _cancelationStatus;
        /// <summary>
        /// Model data source of the scheme being computed; ParseExpression and
        /// PrecalculateAggregates read it, so it must be set before either runs.
        /// </summary>
        private Synetors.Reports.DataSource _currentModelDataSource;

        public Planner(Report report, IPlanSchemaManager planSchemaManager, IReportDataSourceManager reportDataSourceManager,
            IEvaluationContext dataEvaluationContext, IEvaluationContext parserEvaluationContext, CancelationStatus cancelationStatus )
        {
            DataContract.NotNull(report, "report");
            DataContract.NotNull(planSchemaManager, "planSchemaManager");
            DataContract.NotNull(reportDataSourceManager, "reportDataSourceManager");
            DataContract.NotNull(dataEvaluationContext, "dataEvaluationContext");
            DataContract.NotNull(parserEvaluationContext, "parserEvaluationContext");
            DataContract.NotNull(cancelationStatus, "cancelationStatus");

            _report = report;
            _planSchemaManager = planSchemaManager;
            _reportDataSourceManager = reportDataSourceManager;
            _dataEvaluationContext = dataEvaluationContext;
            _parserEvaluationContext = parserEvaluationContext;
            _cancelationStatus = cancelationStatus;
            _processedDataSourcesByLocation = new Dictionary<DataCursorLocationHelper, IReportDataSource>(new DataCursorLocationHelperComparer());
            // Only the constructor sets this, to true.
            SerializeDataSources = true;
        }

        /// <summary>
        /// Initializes the planner.
        /// </summary>
        public void InitializePlanner()
        {
            try
            {
                // The report itself is planned first, then the direct children of each section.
                GetPlansForItems(new List<ReportItem> { _report });
                foreach (var section in _report.Sections)
                {
                    GetPlansForItems(section.Children.Cast<ReportItem>());
                    // Cancellation returns quietly, leaving the planner partly initialized with no
                    // error.
                    if (_cancelationStatus.IsCanceled)
                    {
                        return;
                    }
                }
            }
            catch (InternalEngineException)
            {
                // Engine exceptions pass through unchanged; any other failure is wrapped with a
                // PlannerEngineError attached.
                throw;
            }
            catch (Exception exception)
            {
                var errorException = new PlannerEngineError(exception);
                var internalException = new InternalProcessorException(errorException.Message, exception);
                internalException.AddError(errorException);
                throw internalException;
            }
        }

        /// <summary>
        /// Returns under demand the data source processed according to the plan for the requested data region item.
        /// </summary>
        public IReportDataSource GetDataSourceFor(IDataRegion dataRegion, IReportDataSourceCursor dataCursor)
        {
            // Only the region is checked; dataCursor may be null, which treats the region as
            // outside invoice mode.
            DataContract.NotNull(dataRegion, "dataRegion");

            IReportDataSource resultDataSource;
            var dataProcessingScheme = GetDataProcessingSchemeFor(dataRegion.ReportItem);
            // Only invoice-mode regions with a cursor get a key tied to the current cursor
            // location and use the current group's records; every other region uses an empty
            // location, so it gets a single cached data source whatever the cursor position.
            var cursorLocation = dataRegion.InvoiceMode && dataCursor != null ? dataCursor.CursorLocation : new DataCursorLocation(Enumerable.Empty<IGroupItem>());
            var groupRecords = dataRegion.InvoiceMode && dataCursor != null ? dataCursor.CurrentGroupRecords : null;
            var groupPath = dataRegion.InvoiceMode && dataCursor != null ? dataCursor.CurrentGroupPath : null;

            var itemToCache = new DataCursorLocationHelper { DataRegionItem = dataRegion, DataCursorLocation = cursorLocation };

            if (!_processedDataSourcesByLocation.TryGetValue(itemToCache, out resultDataSource))
            {
                // A region seen for the first time at this location is computed once and stored,
                // so repeat calls return the same object.
                resultDataSource = ComputeDataSourceBasedOnPlan(groupRecords, dataProcessingScheme, groupPath);
                _processedDataSourcesByLocation[itemToCache] = resultDataSource;
            }
            return resultDataSource;
        }

        /// <summary>
        /// Returns the data source processed according to the plan for an specified ID
        /// </summary>
        public IReportDataSource GetDataSourceById(Guid dataSourceId)
        {
            // Null cache entries are skipped; when several keys hold sources with the given
            // identifier the first one found is returned.
            var rds = _processedDataSourcesByLocation.Values.FirstOrDefault
                (reportDataSource => reportDataSource != null && reportDataSource.ReportDataSourceId == dataSourceId);
            if (rds == null)
            {
                throw new InternalEngineException(SR.DataSourceNotFoundErrorMsg);
            }
            return rds;
        }

        /// <summary>
        /// Removes the data source for the corresponding data region.
        /// </summary>
        public void RemoveDataSourceFor(IDataRegion dataRegion)
        {
            // Removes the entry under an empty cursor location, which is the kind of key
            // GetDataSourceFor builds for regions outside invoice mode.
            RemoveDataSourceFor(dataRegion, new DataCursorLocation(Enumerable.Empty<IGroupItem>()));
        }

        /// <summary>
        /// Removes the data source given a data region with its data cursor.
        /// </summary>
        public void RemoveDataSourceFor(IDataRegion dataRegion, IDataCursorLocation dataCursorLocation)
        {
            var item = new DataCursorLocationHelper { DataRegionItem = dataRegion, DataCursorLocation = dataCursorLocation };

            _processedDataSourcesByLocation.Remove(item);
        }

        /// <summary>
        /// Removes the data source for the corresponding ID
        /// </summary>
        public void RemoveDataSourceById(Guid dataSourceId)
        {
            // Only the first entry whose source has the given identifier is removed; when none
            // matches, FirstOrDefault yields a default pair whose key is null and nothing is
            // removed.
            var lookedItem = _processedDataSourcesByLocation.Where(item => item.Value != null && item.Value.ReportDataSourceId == dataSourceId)
                .Select(item => item.Key).FirstOrDefault();
            if (lookedItem != null)
            {
                _processedDataSourcesByLocation.Remove(lookedItem);
            }
        }

        /// <summary>
        /// Removes all the data sources information from this planner
        /// </summary>
        public void RemoveAllDataSources()
        {
            // Clears every cached source, including null entries, so each region is computed again
            // on its next request.
            _processedDataSourcesByLocation.Clear();
        }

        /// <summary>
        /// Returns the processing schema for a given report item.
        /// </summary>
        public IDataProcessingScheme GetDataProcessingSchemeFor(ReportItem item)
        {
            // The schema manager caches per item, so this returns the scheme built during
            // initialization when one exists.
            return _planSchemaManager.GetSchema(item);
        }

        /// <summary>
        /// Indicates if the data source should be serialized.
        /// </summary>
        public bool SerializeDataSources { get; private set; }

        /// <summary>
        /// Indicates if there are any invoice-mode items in the report
        /// </summary>
        public bool IsInvoiceMode { get; private set; }

        private void GetPlansForItems(IEnumerable<ReportItem> reportItems)
        {
            foreach (var item in reportItems)
            {
                if (_cancelationStatus.IsCanceled)
                {
                    return;
                }

                var table = item as Table;
                var chart = item as Chart;
                // The flag only ever turns on: once any table or chart series is in invoice mode
                // it stays true for the rest of the walk.
                IsInvoiceMode = IsInvoiceMode ||
                                (table != null && table.InvoiceMode ||
                                 chart != null && chart.ChartSeries.Any(serie => serie.InvoiceMode));

                var processingScheme = _planSchemaManager.GetSchema(item);
                ComputeDataSourcesForExternalAggregates(processingScheme);
            }
        }

        private void ComputeDataSourcesForExternalAggregates(IDataProcessingScheme dataProcessingScheme)
        {
            foreach (var individualScheme in dataProcessingScheme.ExternalAggregateExpressions)
            {
                // The returned source is ignored; the call is made for its effect on the data
                // source manager, for each external aggregate key in the scheme and its children.
                _reportDataSourceManager.GetReportDataSource(individualScheme.Key);
            }
            if (dataProcessingScheme.ChildDataProcessingItems != null)
            {
                foreach (var childScheme in dataProcessingScheme.ChildDataProcessingItems)
                {
                    ComputeDataSourcesForExternalAggregates(childScheme);
                }
            }
        }
        /// <summary>
        /// Data source managed differently depending on the requirements for the item.
        /// </summary>
        /// <param name="records">Records to be analyzed</param>
        /// <param name="dataProcessingScheme">Requirements from item to be analyzed</param>
        /// <param name="rootGroupPath">indicates the group level to be used for precalculation our null if no group level is required</param>
        /// <returns>The data source resulting from processing the data using the requirements for the item.</returns>
        private IReportDataSource ComputeDataSourceBasedOnPlan(IQueryable records, IDataProcessingScheme dataProcessingScheme, IEnumerable<object> rootGroupPath)
        {
            // Must be set before the requirements are extracted, because parsing sets the parser
            // context's active data source from this field.
            _currentModelDataSource = dataProcessingScheme.ReportDataSource;

            // Without group records the manager supplies the data source for the scheme's model
            // data source; with them, the current group's records are wrapped in a new in-memory
            // source.
            var totalRecords = records == null
                                   ? _reportDataSourceManager.GetReportDataSource(_currentModelDataSource)
                                   : new MemoryReportDataSource(records, _currentModelDataSource);

            var dataRequirements = ExtractDataRequirementsFromPlan(dataProcessingScheme);
            // The requirements are already parsed at this point, so an expression error throws
            // even when no data source is available; a null source yields null, which
            // GetDataSourceFor caches.
            if (totalRecords == null)
            {
                return null;
            }
            var processedDataSource = totalRecords.GetProcessedDataSource(dataRequirements, _dataEvaluationContext);

            // Processing happens before precalculation, so the accessor installed on the shared
            // context points at the processed records.
            PrecalculateAggregates(processedDataSource, rootGroupPath);
            return processedDataSource;
        }

        /// <summary>
        /// Sets up the data source accessor of the data evaluation context for the processed data source.
        /// </summary>
        /// <param name="processedDataSource">Data source that will be used for the calculations.</param>
        /// <param name="rootGroupPath">indicates the group level to be used for precalculation our null if no group level is required</param>
        private void PrecalculateAggregates(IReportDataSource processedDataSource, IEnumerable<object> rootGroupPath)
        {
            // Replaces the accessor on the shared data evaluation context, so expressions
            // evaluated afterwards read from the source computed most recently. With a group path
            // the accessor is rooted at that group; with no processed source it is built from the
            // manager alone.
            _dataEvaluationContext.ActiveDataSource = _currentModelDataSource;

            IReportDataSourceAccessor dataSourceAccessor;
            if (processedDataSource != null)
            {
                var enumerator = processedDataSource.GetCursor();

                dataSourceAccessor = rootGroupPath == null
                                         ? new ReportDataSourceAccessor(enumerator, _reportDataSourceManager)
                                         : new ReportDataSourceAccessor(enumerator, _reportDataSourceManager, rootGroupPath);
            }
            else
            {
                dataSourceAccessor = new ReportDataSourceAccessor(_reportDataSourceManager);
            }
            _dataEvaluationContext.DataSourceAccessor = dataSourceAccessor;
        }

        private Expression ParseExpression(object item, string expression)
        {
            _parserEvaluationContext.ActiveDataSource = _currentModelDataSource;

            IExpressionParser parser = new ExpressionParser(_parserEvaluationContext);
            var result = parser.ParseExpression(expression, item);
            // Any parse error ends planning with an InvalidOperationException.
            if (result.Errors.Any())
            {
                throw new InvalidOperationException(SR.ErrorParsingExpressionErrorMsg);
            }
            return result.Expression;
        }

        private void ExtractDataRequirementsFromPlanHelper(IDataProcessingScheme dataProcessingScheme, IDataRequirements rootDataRequirements)
        {
            // Mirrors the scheme tree into the requirement tree depth first, attaching each
            // child's requirements under its parent's before descending.
            foreach (var childPlan in dataProcessingScheme.ChildDataProcessingItems)
            {
                var singleDataRequirements = GetSingleDataRequirements(childPlan);
                rootDataRequirements.AddChildDataRequirementsItem(singleDataRequirements);
                ExtractDataRequirementsFromPlanHelper(childPlan, singleDataRequirements);
            }
        }

        /// <summary>
        /// The root requirement comes from the scheme itself and each child scheme adds one nested
        /// requirement.
        /// </summary>
        private IDataRequirements ExtractDataRequirementsFromPlan(IDataProcessingScheme dataProcessingScheme)
        {
            var rootRequirements = GetSingleDataRequirements(dataProcessingScheme);
            ExtractDataRequirementsFromPlanHelper(dataProcessingScheme, rootRequirements);
            return rootRequirements;
        }

        private IDataRequirements GetSingleDataRequirements(IDataProcessingScheme dataProcessingScheme)
        {
            var singleRequirement = new DataRequirements();
            // A scheme with a group ignores its own filters and sort expressions and takes those
            // of the group instead.
            if (dataProcessingScheme.Filters != null && dataProcessingScheme.Group == null)
            {
                singleRequirement.Filters = GenerateFilterExpressions(dataProcessingScheme.Filters);
            }
            if (dataProcessingScheme.SortExpressions != null && dataProcessingScheme.Group == null)
            {
                singleRequirement.SortExpressions = GenerateSortExpressions(dataProcessingScheme.SortExpressions);
            }
            if (dataProcessingScheme.Group != null)
            {
                // An empty list of group expressions leaves ExpressionsToGroupBy null, so the data
                // source treats that level as not grouping.
                if (dataProcessingScheme.Group.GroupExpressions.Count() > 0)
                {
                    singleRequirement.ExpressionsToGroupBy = GenerateGroupByExpressions(dataProcessingScheme.Group.GroupExpressions);
                }
                singleRequirement.Filters = GenerateFilterExpressions(dataProcessingScheme.Group.Filters);
                singleRequirement.SortExpressions = GenerateSortExpressions(dataProcessingScheme.Group.SortExpressions);
            }
            if (dataProcessingScheme.ReportDataSource != null)
            {
                singleRequirement.ReportDataSource = dataProcessingScheme.ReportDataSource;
            }
            if (dataProcessingScheme.DataRegionItem != null)
            {
                singleRequirement.DataRegionItem = dataProcessingScheme.DataRegionItem;
            }

            return singleRequirement;
        }

        private Expression[] GenerateFilterExpressions(IEnumerable<Filter> filters)
        {
            // Filters are parsed in their given order; any parse error stops the whole batch.
            return filters.Select(GenerateFilterExpression).ToArray();
        }

        private ISortDataRequirement[] GenerateSortExpressions(IEnumerable<SortExpression> sortExpressions)
        {
            var sortRequirements = new List<ISortDataRequirement>();
            foreach (var sort in sortExpressions)
            {
                var expression = ParseExpression(sort, sort.Expression);
                // Each sort keeps its descending flag, and the array follows the order of the
                // given sort expressions.
                var requirement = new SortDataRequirement
                {
                    Expression = expression,
                    IsDesc = sort.IsDescending
                };
                sortRequirements.Add(requirement);
            }
            return sortRequirements.ToArray();
        }

        private Expression[] GenerateGroupByExpressions(IEnumerable<GroupExpression> groupByExpressions)
        {
            IList<Expression> expressionsToGroupBy = new List<Expression>();
            foreach (var groupByExpression in groupByExpressions)
            {
                var expression = ParseExpression(groupByExpression, groupByExpression.Expression);
                expressionsToGroupBy.Add(expression);
            }
            return expressionsToGroupBy.ToArray();
        }

        private Expression GenerateFilterExpression(Filter filter)
        {
            return ParseExpression(filter, filter.FilterExpression);
        }
    }
}
