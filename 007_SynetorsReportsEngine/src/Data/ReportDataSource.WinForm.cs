/*
 * Holds report records in memory and produces filtered, sorted and grouped copies of them. The
 * public constructor copies a query's results into a List of the query's element type.
 * GetProcessedDataSource runs filters and sorts through a LinqDataManager built for that type and,
 * when the requirements ask for grouping, builds a tree of IGroupItem objects and applies nested
 * requirements per group. The result is a new instance holding either plain records or the group
 * tree, and enumeration and GetRecordsList read whichever one is present.
 */
#region Using directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Engine.Data.Linq;
using Synetors.Reports.Expressions;
#endregion

namespace Synetors.Reports.Engine.Data
{
    internal class MemoryReportDataSource : IReportDataSource
    {
        private readonly Type _dataItemType;
        private readonly IQueryable _plainRecords;
        private readonly DataSource _dataSource;
        private readonly Guid reportDataSourceId;
        /// <summary>
        /// Set by GetProcessedDataSource and needed by InitializeReportDataManager, so filtering,
        /// sorting and grouping only work after that call has stored a context.
        /// </summary>
        private IEvaluationContext _evaluationContext;
        /// <summary>
        /// Root of the group tree; in the instance that processes records it lives only during one
        /// GetProcessedDataSource call, while an instance made by the private constructor keeps it
        /// as its content.
        /// </summary>
        private IEnumerable<IGroupItem> _groupedRecords;

        public MemoryReportDataSource(IQueryable sourceQuery, DataSource dataSource)
        {
            _dataSource = dataSource;
            _dataItemType = sourceQuery.ElementType;

            reportDataSourceId = Guid.NewGuid();
            // creates a list of _dataItemType and then adds records
            var collectionType = typeof(List<>);
            Type list = collectionType.MakeGenericType(new[] { _dataItemType });
            var listReports = Activator.CreateInstance(list) as IList;
            if (listReports == null)
            {
                var errorException = new CannotCreateRecordsEngineError(dataSource.Name);
                var exception = new EngineDataException(errorException.Message);
                exception.AddError(errorException);
                throw exception;
            }
            foreach (var myData in (IEnumerable)sourceQuery)
            {
                listReports.Add(myData);
            }

            _plainRecords = listReports.AsQueryable();
        }

        /// <summary>
        /// Used only for grouped results: _plainRecords stays null, which is how the enumeration
        /// members know to read records from the groups, and ToList fixes the group sequence so it
        /// is not evaluated again.
        /// </summary>
        private MemoryReportDataSource(IEnumerable<IGroupItem> groupedRecords, Type itemType, DataSource dataSource)
        {
            _dataItemType = itemType;
            _groupedRecords = groupedRecords.ToList();
            _dataSource = dataSource;
        }

        public IReportDataSource GetProcessedDataSource(IDataRequirements dataRequirements, IEvaluationContext evaluationContext)
        {
            DataContract.NotNull(evaluationContext, "evaluationContext");

            _evaluationContext = evaluationContext;
            evaluationContext.ActiveDataSource = _dataSource;

            // Filters run before sorting, and grouping in the helper sees the already filtered and
            // sorted records.
            var filteredRecords = ProcessFilters(_plainRecords, dataRequirements);
            filteredRecords = ProcessSorting(filteredRecords, dataRequirements);
            GetProcessedDataSourceHelper(filteredRecords, dataRequirements, null);

            // When no grouping happened the filtered query goes back through the public
            // constructor, which copies it into a new list with a new identifier.
            var processedDataSource = _groupedRecords != null
                                          ? new MemoryReportDataSource(_groupedRecords, _dataItemType, _dataSource)
                                          : new MemoryReportDataSource(filteredRecords, _dataSource);
            // The helper stores the first grouping only while _groupedRecords is null, so leaving
            // it set would make a later call reuse the old tree.
            _groupedRecords = null; // after first GetProcessedDataSource we don't want to store groups

            return processedDataSource;
        }

        #region Private help methods:

        /// <summary>
        /// Collects the groups that sit directly above the lowest level, recognised by a first
        /// subgroup whose Value is null; other groups are descended into and groups without
        /// Subgroups are skipped. For example, group A whose subgroup B has a first subgroup with a
        /// null Value adds B, not A.
        /// </summary>
        private static void NormalizeGroupsRecords(List<IGroupItem> normalizedList, IEnumerable<IGroupItem> groups)
        {
            foreach (var group in groups)
            {
                if (group.Subgroups != null)
                {
                    if (group.Subgroups.FirstOrDefault() != null && group.Subgroups.First().Value == null)
                        normalizedList.Add(group);
                    else
                        NormalizeGroupsRecords(normalizedList, group.Subgroups);
                }
            }
        }

        /// <summary>
        /// Walks the requirement tree alongside the records: a grouping level groups the records
        /// and attaches the result under parentGroup, then applies each child requirement to the
        /// records of every normalized group, while a non-grouping level passes the same records on
        /// to its first child requirement only.
        /// </summary>
        private void GetProcessedDataSourceHelper(IQueryable processedRecords, IDataRequirements dataRequirements, IGroupItem parentGroup)
        {

            if (dataRequirements.ExpressionsToGroupBy != null)
            {
                // The grouping level's own filters and sort expressions are handed to
                // ProcessGroupBy rather than applied here.
                var grouped = ProcessGroup(processedRecords, dataRequirements).ToList();
                if (_groupedRecords == null)
                    _groupedRecords = grouped;
                if (parentGroup != null)
                {
                    parentGroup.Subgroups = grouped;
                }

                // dataRequirements.ExpressionsToGroupBy has only one item. so any recursive call will call it again. 
                // The grouped records after the first call contains an extra tree level.
                var normalizedGroupRecords = new List<IGroupItem>();
                NormalizeGroupsRecords(normalizedGroupRecords, grouped);

                foreach (var group in normalizedGroupRecords)
                {
                    foreach (var childRequirements in dataRequirements.ChildDataRequirementsItems)
                    {
                        // Child requirements that group are passed to the recursive call
                        // untouched, because ProcessGroupBy receives their filters and sorts
                        // itself.
                        if (childRequirements.ExpressionsToGroupBy == null)
                        {
                            group.Records = ProcessFilters(group.Records.AsQueryable(), childRequirements);
                            group.Records = ProcessSorting(group.Records.AsQueryable(), childRequirements);
                        }
                        GetProcessedDataSourceHelper(group.Records.AsQueryable(), childRequirements, group);
                    }
                }
            }
            else
            {
                var childRequirements = dataRequirements.ChildDataRequirementsItems.FirstOrDefault();
                if (childRequirements != null)
                {
                    GetProcessedDataSourceHelper(processedRecords, childRequirements, parentGroup);
                }
            }
        }

        private LinqDataManagerBase InitializeReportDataManager(IEnumerable records)
        {
            // LinqDataManager is generic over a record type known only at run time, so it is
            // created by reflection with the evaluation context as its constructor argument.
            var linqDataManagerGeneric = typeof(LinqDataManager<>);
            var linqDataManagerType = linqDataManagerGeneric.MakeGenericType(new[] { _dataItemType });
            var linqDataManager = Activator.CreateInstance(linqDataManagerType, _evaluationContext) as LinqDataManagerBase;
            if (linqDataManager == null)
            {
                throw new EngineDataException(SR.ReportDataManagerErrorMsg);
            }
            // SetItemsSource is looked up on the concrete generic type and invoked by reflection
            // rather than called through LinqDataManagerBase.
            var itemsSourceMethod = linqDataManager.GetType().GetMethod("SetItemsSource");
            itemsSourceMethod.Invoke(linqDataManager, new object[] { records });
            return linqDataManager;
        }

        private IQueryable ProcessFilters(IQueryable recordsList, IDataRequirements dataRequirements)
        {
            // With no filters the input is returned as is and no manager is built; each call that
            // does filter builds a new manager over the given records.
            if (dataRequirements.Filters != null && dataRequirements.Filters.Count() > 0)
            {
                var reportDataManager = InitializeReportDataManager(recordsList);
                return reportDataManager.ProcessFilters(dataRequirements.Filters);                
            }
           
            return recordsList;
        }

        private IQueryable ProcessSorting(IQueryable recordsList, IDataRequirements dataRequirements)
        {
            if (dataRequirements.SortExpressions != null && dataRequirements.SortExpressions.Count() > 0)
            {
                var reportDataManager = InitializeReportDataManager(recordsList);
                return reportDataManager.ProcessSort(dataRequirements.SortExpressions);
            }
            return recordsList;
        }

        private IEnumerable<IGroupItem> ProcessGroup(IQueryable recordsList, IDataRequirements dataRequirements)
        {
            var reportDataManager = InitializeReportDataManager(recordsList);
            return reportDataManager.ProcessGroupBy(dataRequirements.ExpressionsToGroupBy, dataRequirements.Filters,
                                                    dataRequirements.SortExpressions);
        }
        #endregion

       
        public IReportDataSourceCursor GetCursor()
        {
            return new MemoryReportDataSourceCursor(this);
        }

        public DataSource CurrentModelDataSource
        {
            get { return _dataSource; }
        }

        public Guid ReportDataSourceId
        {
            get { return reportDataSourceId; }
        }

        public IEnumerator GetEnumerator
        {
            get
            {
                if (_plainRecords == null)
                {
                    if (_groupedRecords == null)
                        return Enumerable.Empty<object>().GetEnumerator();

                    // Grouped instances expose the Records of their top-level groups one after
                    // another.
                    return _groupedRecords.SelectMany(g => g.Records.Cast<object>()).GetEnumerator();
                }
                return _plainRecords.GetEnumerator();
            }
        }

        public IEnumerable<IGroupItem> GetGroupedRecords()
        {
            return _groupedRecords;
        }

        public IQueryable GetRecordsList()
        {
            var records = _plainRecords;
            if (records==null)
            {
                if (_groupedRecords == null)
                    return Enumerable.Empty<object>().AsQueryable();

                records = _groupedRecords.SelectMany(g => g.Records.Cast<object>()).AsQueryable();
            }
            return records;
        }
    }
}
