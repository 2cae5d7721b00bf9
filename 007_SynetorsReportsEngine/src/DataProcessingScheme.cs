/*
 * Describes one node of a data processing tree: its parent, data region, data source, group,
 * sorts, filters and children, and the aggregate expressions it needs.
 */
using System.Collections.Generic;
using Synetors.Models.Data;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
    internal class DataProcessingScheme : IDataProcessingScheme
    {
        #region DataProcessingScheme Members

        public IDataProcessingScheme Parent { get; set; }

        public Synetors.Reports.IDataRegion DataRegionItem { get; set; }

        public Synetors.Reports.DataSource ReportDataSource { get; set; }

        public Synetors.Reports.Group Group { get; set; }

        public SortExpression[] SortExpressions { get; set; }

        public Filter[] Filters { get; set; }

        /// <summary>
        /// Children keep the order in which AddChildProcessingItem added them.
        /// </summary>
        private readonly IList<IDataProcessingScheme> _childDataProcessingItems = new List<IDataProcessingScheme>();

        public IEnumerable<IDataProcessingScheme> ChildDataProcessingItems
        {
            get { return this._childDataProcessingItems; }
        }

        public void AddChildProcessingItem(IDataProcessingScheme dataProcessingItem)
        {
            this._childDataProcessingItems.Add(dataProcessingItem);
        }

        public bool ConsiderAggregates { get; set; }

        public IDictionary<DataSource, ICollection<FunctionCallExpression>> ExternalAggregateExpressions { get; set; }

        public IEnumerable<FunctionCallExpression> AggregateExpressions { get; set; }

        /// <summary>
        /// Appends every function from aggregatesToAdd to the list for the same data source,
        /// creating a list for a source not yet present; duplicates are kept. Merging {S: [Sum]}
        /// into {S: [Count]} gives {S: [Count, Sum]}.
        /// </summary>
        internal static void MergeExternalAggregates(
            IDictionary<DataSource, ICollection<FunctionCallExpression>> aggregatesToBeMergedWith,
            IDictionary<DataSource, ICollection<FunctionCallExpression>> aggregatesToAdd)
        {
            foreach (var pair in aggregatesToAdd)
            {
                foreach (var function in pair.Value)
                {
                    ICollection<FunctionCallExpression> functions;
                    if (!aggregatesToBeMergedWith.TryGetValue(pair.Key, out functions))
                        aggregatesToBeMergedWith[pair.Key] = functions = new List<FunctionCallExpression>();

                    functions.Add(function);
                }
            }
        }

        #endregion //DataProcessingScheme Members
    }
}
