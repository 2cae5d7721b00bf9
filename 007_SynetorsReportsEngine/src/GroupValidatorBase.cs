/*
 * Validates a report group tree by parsing its group, sort and filter expressions with the
 * factory's parser and turning each problem into an engine error tied to one report item.
 * ParseGroup drives the walk. It checks the group itself, then parses its sort expressions,
 * filters and group expressions, recurses into the child groups, and finally records the group's
 * name. Each helper goes through ParseExpression, which reports problems as returned errors.
 * ValidGroupNames keeps growing across calls on the same instance.
 */
#region Using

using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Expressions;
using Group = Synetors.Reports.Group;

#endregion Using

namespace Synetors.Reports.Engine
{
	internal class GroupValidatorBase
	{
		#region Fields
		protected readonly IReportItemValidatorFactory ItemValidatorFactory;
		/// <summary>
		/// Filled in post-order: the names of child groups are added before their parent's name.
		/// </summary>
		protected readonly IList<string> ValidGroupNames;
		private readonly ReportItem _reportItem;
		#endregion Fields

		/// <summary>
		/// Initializes a new instance of the <see cref="GroupValidatorBase"/> class.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		/// <param name="itemValidatorFactory">The item validator factory.</param>
		public GroupValidatorBase(ReportItem reportItem, IReportItemValidatorFactory itemValidatorFactory)
		{
			DataContract.NotNull(reportItem, "reportItem");
			DataContract.NotNull(itemValidatorFactory, "itemValidatorFactory");

			_reportItem = reportItem;
			ItemValidatorFactory = itemValidatorFactory;
			ValidGroupNames = new List<string>( );
		}

		#region Private Methods

		/// <summary>
		/// Parses the group.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <returns></returns>
		protected IEnumerable<EngineError> ParseGroup(Group group)
		{
			var errors = new List<EngineError>();

			// A non-detail group without group expressions gets only a warning, and its sorts,
			// filters and children are still parsed.
			if (!group.IsDetail && !group.GroupExpressions.Any())
			{
				errors.Add(new InvalidGroupWithoutGroupExpressions(group.Name, _reportItem, ErrorSeverity.Warning));
			}

			errors.AddRange(ParseSortExpressions(group.SortExpressions));
			errors.AddRange(ParseFilters(group.Filters));

			// The out value is required by ParseExpression but is not read here.
			Expressions.ParseResult parseResult;
			foreach (GroupExpression groupExpression in group.GroupExpressions)
			{
				errors.AddRange(ParseExpression(groupExpression.Expression, groupExpression, out parseResult));
			}

			foreach (Group g in group.Children)
			{
				errors.AddRange(ParseGroup(g));
			}

			ValidGroupNames.Add(group.Name);
			return errors;
		}

		/// <summary>
		/// Parses the filters.
		/// </summary>
		/// <param name="filters">The filters.</param>
		/// <returns></returns>
		protected IEnumerable<EngineError> ParseFilters(IEnumerable<Filter> filters)
		{
			// A null collection yields no errors instead of throwing.
			if (filters == null)
			{
				return Enumerable.Empty<EngineError>( );
			}

			var errors = new List<EngineError>( );
			foreach (Filter filter in filters)
			{
				Expressions.ParseResult parseResult;
				errors.AddRange(ParseExpression(filter.FilterExpression, filter, out parseResult));

				// errors accumulates across filters, so the bool check runs only while no filter
				// so far has produced an error. Checking errors first also keeps ResultType from
				// being read after a failed parse. For example, if filter one fails to parse, a
				// string-typed filter two gets no InvalidFilterEngineError.
				if (!errors.Any() && !parseResult.Expression.ResultType.Equals(typeof(bool)))
				{
					var error = new InvalidFilterEngineError(filter.FilterExpression, _reportItem, ErrorSeverity.Error);
					errors.Add(error);
				}
			}

			return errors;
		}

		/// <summary>
		/// Parses the sort expressions.
		/// </summary>
		/// <param name="sortExpressions">The sort expressions.</param>
		/// <returns></returns>
		protected IEnumerable<EngineError> ParseSortExpressions(IEnumerable<SortExpression> sortExpressions)
		{
			// A null collection yields no errors instead of throwing.
			if (sortExpressions == null)
			{
				return Enumerable.Empty<EngineError>( );
			}

			var errors = new List<EngineError>( );

			Expressions.ParseResult parseResult;
			foreach (SortExpression sortExpression in sortExpressions)
			{
				errors.AddRange(ParseExpression(sortExpression.Expression, sortExpression, out parseResult));
			}

			return errors;
		}

		/// <summary>
		/// Parses the expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <param name="cacheOwner">The cache owner.</param>
		/// <param name="parseResult">The parse result.</param>
		/// <returns></returns>
		protected IEnumerable<EngineError> ParseExpression(string expression, object cacheOwner,
			out Expressions.ParseResult parseResult)
		{
			var errors = new List<EngineError>( );

			// parseResult is assigned before any error mapping, so callers get it back even when
			// it carries errors.
			parseResult = ItemValidatorFactory.Parser.ParseExpression(expression, cacheOwner);

			foreach (ExpressionError error in parseResult.Errors)
			{
				var parseError = new ParseExpressionEngineError(expression, error.Message, _reportItem, ErrorSeverity.Error);
				errors.Add(parseError);
			}

			// Only an expression that parsed without errors is checked here. One that needs post
			// processing is rejected, and the error carries the owner's full type name, such as
			// the Filter or SortExpression type.
			if (!parseResult.Errors.Any() && parseResult.Expression.RequiresPostProcessing)
			{
				var parseError = new PostProcessingExpressionLocationEngineError(expression, cacheOwner.GetType(
					).ToString( ), _reportItem, ErrorSeverity.Error);
				errors.Add(parseError);
			}

			return errors;
		}

		#endregion
	}
}
