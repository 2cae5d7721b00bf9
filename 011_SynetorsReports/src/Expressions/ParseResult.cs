using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
	/// <summary>
	/// Bundles the parsed tree with the aggregate calls and the errors reported for it. Each part
	/// is set separately.
	/// </summary>
	internal class ParseResult
	{
        /// <summary>
        /// Gets or sets the expression.
        /// </summary>
        /// <value>The expression.</value>
		internal Expression Expression
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the aggregate expressions.
        /// </summary>
        /// <value>The aggregate expressions.</value>
        internal IEnumerable<FunctionCallExpression> AggregateExpressions
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>The errors.</value>
		internal IEnumerable<ExpressionError> Errors
		{
			get;
			set;
		}
	}
}
