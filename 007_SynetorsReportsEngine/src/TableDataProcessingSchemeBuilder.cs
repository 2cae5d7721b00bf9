/*
 * Builds the data processing plan for a table as a tree of schemes. The root scheme carries the
 * table's data source, filters and sort expressions. Each row group gets a child scheme nested the
 * same way as the group hierarchy. Each cell's own scheme then comes from the factory, and when it
 * considers aggregates, its aggregates are merged into the scheme of the group that owns the
 * cell's row. GetProcessingPlan runs these steps in order, because the aggregate lookup reads the
 * root scheme and the group maps filled before it.
 */
using System.Linq;
using System.Collections.Generic;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
    internal class TableDataProcessingSchemeBuilder : IDataProcessingSchemeBuilder
    {
        private readonly DataSource[] _reportDataSources;
        private readonly Table _table;
        private readonly IDataProcessingSchemeBuilderFactory _dataProcessingSchemeBuilderFactory;
        private readonly IDictionary<Group, IDataProcessingScheme> _groupProcessingSchemes;
        private readonly IDictionary<string, Group> _groups;
        private IDataProcessingScheme _tableDataProcessingScheme;

        public TableDataProcessingSchemeBuilder(Table table, DataSource[] reportDataSources, IDataProcessingSchemeBuilderFactory dataProcessingSchemeBuilderFactory)
        {
            DataContract.NotNull(table, "table");
            DataContract.NotNull(reportDataSources, "reportDataSources");
            DataContract.NotNull(dataProcessingSchemeBuilderFactory, "dataProcessingSchemeBuilderFactory");

            _table = table;
            _reportDataSources = reportDataSources;
            _dataProcessingSchemeBuilderFactory = dataProcessingSchemeBuilderFactory;
            _groupProcessingSchemes = new Dictionary<Group, IDataProcessingScheme>();
            _groups = new Dictionary<string, Group>();
        }

        public IDataProcessingScheme GetProcessingPlan()
        {
            // The root starts with no aggregates; ExtractAggregatesFromCells merges cell
            // aggregates into it, or into group schemes, afterwards.
            _tableDataProcessingScheme = new DataProcessingScheme
            {
                DataRegionItem = _table,
                ReportDataSource = GetDataSource(),
                AggregateExpressions = Enumerable.Empty<FunctionCallExpression>(),
                ExternalAggregateExpressions = new Dictionary<DataSource, ICollection<FunctionCallExpression>>(0),
                Filters = _table.Filters.ToArray(),
                SortExpressions = _table.SortExpressions.ToArray()
            };

            foreach (var group in _table.RowsDefinition.Groups)
                CreateProcessingSchemeFor(group, _tableDataProcessingScheme);

            // This must run after the group schemes exist, since the row-to-group lookup reads
            // _groups, _groupProcessingSchemes and _tableDataProcessingScheme.
            ExtractAggregatesFromCells(_table.Cells);

            return _tableDataProcessingScheme;
        }

        private void CreateProcessingSchemeFor(Group group, IDataProcessingScheme parentScheme)
        {
            // The scheme gets a fresh Group holding only the name, filters, group expressions and
            // sort expressions of the source group; nesting is kept through Parent and
            // AddChildProcessingItem instead.
            var processingScheme = new DataProcessingScheme
            {
                DataRegionItem = _table,
                ReportDataSource = GetDataSource(),
                Parent = parentScheme,
                Group = new Group { Name = group.Name },
                AggregateExpressions = Enumerable.Empty<FunctionCallExpression>(),
                ExternalAggregateExpressions = new Dictionary<DataSource, ICollection<FunctionCallExpression>>(0)
            };

            processingScheme.Group.Filters.AddRange(group.Filters);
            processingScheme.Group.GroupExpressions.AddRange(group.GroupExpressions);
            processingScheme.Group.SortExpressions.AddRange(group.SortExpressions);

            // Depth-first: child schemes are built and attached to this scheme before this scheme
            // is attached to its parent.
            foreach (var child in group.Children)
                CreateProcessingSchemeFor(child, processingScheme);
            parentScheme.AddChildProcessingItem(processingScheme);

            // Keyed by the source group, not the copy, so lookups go through _groups by name and
            // then here.
            _groupProcessingSchemes[group] = processingScheme;

            // If two groups share a name, the later one in traversal order replaces the earlier.
            _groups[group.Name] = group;
        }

        private void ExtractAggregatesFromCells(IEnumerable<ReportItem> reportItems)
        {
            foreach (var reportItem in reportItems)
            {
                int itemRow = Cell.GetRow(reportItem);
                IDataProcessingSchemeBuilder plannerForItem = _dataProcessingSchemeBuilderFactory
                    .GetProcessingPlannerForItem(reportItem, _reportDataSources);
                var reportItemScheme = plannerForItem.GetProcessingPlan();
                // Items whose own scheme does not consider aggregates add nothing to any group
                // scheme.
                if (!reportItemScheme.ConsiderAggregates)
                    continue;
                IDataProcessingScheme groupScheme = GetGroupDataProcessingSchemeFor(itemRow);
                if (groupScheme == null)
                    continue;
                groupScheme.ConsiderAggregates = true;
                // Union drops aggregate expressions already present, so repeated cells do not add
                // duplicates.
                groupScheme.AggregateExpressions = groupScheme.AggregateExpressions.Union(reportItemScheme.AggregateExpressions);
                DataProcessingScheme.MergeExternalAggregates(groupScheme.ExternalAggregateExpressions, reportItemScheme.ExternalAggregateExpressions);
            }
        }

        private IDataProcessingScheme GetGroupDataProcessingSchemeFor(int itemRow)
        {
            // Clamps the cell's row into the rows list, e.g. with 5 row items a row of -1 maps to
            // 0 and a row of 7 maps to 4.
            var rowNumber = itemRow < 0 ? 0 : (itemRow >= _table.RowsDefinition.Items.Count ? _table.RowsDefinition.Items.Count - 1 : itemRow);
            var groupName = _table.RowsDefinition.Items[rowNumber].GroupName;
            Group group;
            // Rows whose group name matches no group fall back to the table-level scheme.
            return _groups.TryGetValue(groupName, out group) ? _groupProcessingSchemes[@group] : _tableDataProcessingScheme;
        }

        private DataSource GetDataSource()
        {
            string dataSourceName = _table.DataSourceName;
            // In invoice mode with no data source name of its own, the table takes the name of the
            // first ancestor data region that has one; the loop moves up one level before testing,
            // so checking begins at the parent's parent.
            if (string.IsNullOrEmpty(dataSourceName) && _table.InvoiceMode)
            {
                var parent = _table.Parent;
                while (parent != null)
                {
                    parent = parent.Parent;
                    var region = parent as IDataRegion;
                    if (region == null || string.IsNullOrEmpty(region.DataSourceName))
                        continue;
                    dataSourceName = region.DataSourceName;
                    break;
                }
            }

            // Matches by exact name and takes the first match; yields null when no data source has
            // that name.
            return _reportDataSources.Where(x => x.Name == dataSourceName).FirstOrDefault();
        }
    }
}
