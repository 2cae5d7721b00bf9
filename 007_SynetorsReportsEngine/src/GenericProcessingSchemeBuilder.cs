/*
 * Collects the aggregate function calls found in an item's binding expressions into a data
 * processing plan. Each binding whose expression is a ParseResult with no errors and at least one
 * aggregate marks the plan to consider aggregates. Each aggregate is then sorted by its scope: a
 * scope naming one of the given data sources files it under that source, and any other scope puts
 * it in the plan's own list.
 */
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
	internal class GenericProcessingSchemeBuilder : IDataProcessingSchemeBuilder
	{
		private readonly ReportItem _item;
		private readonly IEnumerable<DataSource> _dataSources;

		internal GenericProcessingSchemeBuilder(ReportItem item, IEnumerable<DataSource> dataSources)
		{
			DataContract.NotNull(item, "item");
			DataContract.NotNull(dataSources, "dataSources");

			_item = item;
			_dataSources = dataSources;
		}
	#region IDataProcessingSchemeBuilder members

		public IDataProcessingScheme GetProcessingPlan()
		{
			DataProcessingScheme plan = new DataProcessingScheme();
			List<FunctionCallExpression> outerAggregates = new List<FunctionCallExpression>();
			IDictionary<DataSource, ICollection<FunctionCallExpression>> innerAggregates = new Dictionary<DataSource, ICollection<FunctionCallExpression>>();

			// The plan holds these same collections, so the additions made below show up in it.
			plan.AggregateExpressions = outerAggregates;
			plan.ExternalAggregateExpressions = innerAggregates;

			foreach (Binding binding in _item.Bindings)
			{
				ParseResult parseResult = Binding.GetExpression(binding) as ParseResult;
				if (parseResult != null && !parseResult.Errors.Any() && parseResult.AggregateExpressions.Any())
				{
					plan.ConsiderAggregates = true;

					foreach (FunctionCallExpression aggregateExpression in parseResult.AggregateExpressions)
					{
						ScopeResolver resolver = new ScopeResolver(_dataSources);
						var dataSource = resolver.Resolve(aggregateExpression.Scope) as DataSource;

						if (dataSource == null)
						{
							outerAggregates.Add(aggregateExpression);
						}
						else
						{
							ICollection<FunctionCallExpression> agg;
							// The first aggregate for a source creates its list; for example, Sum
							// and Count both scoped to Orders end up in one list under that data
							// source.
							if (!innerAggregates.TryGetValue(dataSource, out agg))
							{
								innerAggregates[dataSource] = agg = new List<FunctionCallExpression>();
							}
							agg.Add(aggregateExpression);
						}
					}
				}
			}
			return plan;
		}
	#endregion
	}
}
