/*
 * Describes how one data region's data is processed: its source, grouping, sort expressions,
 * filters and aggregate expressions. Schemes form a tree through Parent and the child items.
 */
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
    internal interface IDataProcessingScheme
    {
		IDataProcessingScheme Parent { get; set; }

		IDataRegion DataRegionItem { get; set; }

		DataSource ReportDataSource { get; set; }

		Group Group { get; set; }

		SortExpression[] SortExpressions { get; set; }

		Filter[] Filters { get; set; }

		IEnumerable<IDataProcessingScheme> ChildDataProcessingItems { get; }

		bool ConsiderAggregates { get; set; }

		/// <summary>
		/// Aggregate function calls grouped by the data source they belong to, held apart from
		/// AggregateExpressions.
		/// </summary>
		System.Collections.Generic.IDictionary<DataSource, ICollection<Expressions.FunctionCallExpression>> ExternalAggregateExpressions { get; set; }

		IEnumerable<Expressions.FunctionCallExpression> AggregateExpressions { get; set; }

        /// <summary>
        /// ChildDataProcessingItems is read-only, so this is how children are attached.
        /// </summary>
        void AddChildProcessingItem( IDataProcessingScheme dataProcessingItem );
    }
}
