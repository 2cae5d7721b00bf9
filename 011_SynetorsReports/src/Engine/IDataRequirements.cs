/*
 * States what a data region needs from its source: grouping expressions, sort requirements and
 * filter expressions. It is read-only apart from child requirements, which are added through
 * AddChildDataRequirementsItem.
 */
using System.Collections.Generic;
using Synetors.Reports.Expressions;
using System.Collections;

namespace Synetors.Reports.Engine
{
	#region IDataRequirements
	 
	 internal interface IDataRequirements
	 {
         Expression[] ExpressionsToGroupBy { get; }

         DataSource ReportDataSource { get; }

         IDataRegion DataRegionItem { get; }

         ISortDataRequirement[] SortExpressions { get; }

         Expression[] Filters { get; }

         IEnumerable<IDataRequirements> ChildDataRequirementsItems { get; }

         void AddChildDataRequirementsItem( IDataRequirements dataRequirements );
	 }
	
	#endregion // IDataRequirements
}
