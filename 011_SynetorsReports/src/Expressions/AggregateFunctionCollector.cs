using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
	#region AggregateFunctionVisitor

	/// <summary>
	/// Visits the expression tree and collects aggregate functions.
	/// </summary>
	internal class AggregateFunctionCollector : ExpressionVisitorBase
	{
		#region Methods
		#region Public
		#region Override

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitEnter(FunctionCallExpression expression)
		{
			DataContract.NotNull(expression, "expression");

			// The call is recorded on entry, before its arguments are visited, so an outer
			// aggregate precedes any nested inside it.
			if (expression.IsAggregate)
			{
				this._aggregateFunctions.Add(expression);
			}
		}

		#endregion
		#endregion
		#endregion

		#region Methods
		#region Internal

		/// <summary>
		/// Gets the aggregate functions.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <returns>A collection of <see cref="FunctionCallExpression"/></returns>
		internal ICollection<FunctionCallExpression> GetAggregateFunctions(
			Expression expression
		)
		{
			DataContract.NotNull(expression, "expression");

			expression.Accept(this);

			// The list is never cleared, so a collector reused on several expressions returns
			// every call found so far.
			return this._aggregateFunctions;
		}

		#endregion
		#endregion

		#region Members

		private readonly ICollection<FunctionCallExpression> _aggregateFunctions =
			new List<FunctionCallExpression>();

		#endregion // Members
	}

	#endregion
}
