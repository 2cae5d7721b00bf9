/*
 * Holds what one data region needs from its data source (group, sort and filter expressions), plus
 * a tree of child requirement sets.
 */
using System.Collections.Generic;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine.Data
{
    internal class DataRequirements : IDataRequirements
    {
        #region DataRequirements Members

        public Expression[] ExpressionsToGroupBy { get; set; }

        public Synetors.Reports.DataSource ReportDataSource { get; set; }

        public Synetors.Reports.IDataRegion DataRegionItem { get; set; }

        public ISortDataRequirement[] SortExpressions { get; set; }

        public Expression[] Filters { get; set; }

        /// <summary>
        /// Children are kept in the order they were added and are only added through
        /// AddChildDataRequirementsItem.
        /// </summary>
        private readonly IList<IDataRequirements> _childDataRequirementsItems = new List<IDataRequirements>();
        public IEnumerable<IDataRequirements> ChildDataRequirementsItems
        {
            get { return this._childDataRequirementsItems; }
        }

        public void AddChildDataRequirementsItem(IDataRequirements dataRequirements)
        {
            this._childDataRequirementsItems.Add(dataRequirements);
        }

        #endregion //DataRequirements Members
    }
}
