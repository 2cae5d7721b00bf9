using System;
using System.Linq;

namespace Synetors.Reports.Expressions
{
	/// <summary>
	/// Represents a context expression e.g. Global, Fields, Cells.
	/// </summary>
	internal class ContextExpression : Expression
	{
		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			return "Ctx<" + this.Scope + ">";
		}

		/// <summary>
		/// Determines whether the specified expression is a context expression. 
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <returns>
		/// 	<c>true</c> if the specified expression is context expression; otherwise, <c>false</c>.
		/// </returns>
		internal static bool IsContextExpression(Expression expression)
		{
			// The argument must be an IdentifierLiteral; the explicit cast throws
			// InvalidCastException for any other node. Matching against the root tokens ignores
			// case.
			string identifier = ((IdentifierLiteral)expression).Value;

			return EvaluationContext.Tokens.RootTokens.Any(
				(s) => s.Equals(identifier, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Gets a value indicating whether this instance contains aggregates.
		/// </summary>
		/// <value>
		/// <c>True</c> if this instance contains aggregates; otherwise, <c>false</c>.
		/// </value>
		internal override bool ContainsAggregates
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance requires post processing.
		/// </summary>
		/// <value>
		/// <c>True</c> if this instance requires post processing; otherwise, <c>false</c>.
		/// </value>
		internal override bool RequiresPostProcessing
		{
			get
			{
				// Only the Global scope requires post processing.
				return this.Scope == ContextScope.Global;
			}
		}

		/// <summary>
		/// Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
        internal override void Accept(IExpressionVisitor visitor)
		{
			// No children: the scope is stored on the node itself.
			visitor.VisitEnter(this);
			visitor.VisitLeave(this);
		}

		/// <summary>
		/// Initialize an instance of <see cref="ContextExpression"/>
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		internal ContextExpression(string identifier)
			: base()
		{
			this.Scope = ParseScope(identifier);
		}

		/// <summary>
		/// Initialize an instance of <see cref="ContextExpression"/>
		/// </summary>
		/// <param name="scope">The scope.</param>
		internal ContextExpression(ContextScope scope)
			: base()
		{
			this.Scope = scope;
		}

		/// <summary>
		/// Gets or sets the context scope.
		/// </summary>
		/// <value>The context scope.</value>
		internal ContextScope Scope
		{
			get;
			set;
		}

		/// <summary>
		/// Parses the scope.
		/// </summary>
		/// <param name="scope">The identifier.</param>
		private static ContextScope ParseScope(string scope)
		{
			string value = EvaluationContext.Tokens.RootTokens.FirstOrDefault(
				(s) => s.Equals(scope, StringComparison.OrdinalIgnoreCase));

			if (value != null)
			{
				// Each root token must name a ContextScope member, or Enum.Parse throws. Parsing
				// ignores case, like the lookup above. Unmatched identifiers become Custom.
				return (ContextScope)Enum.Parse(typeof(ContextScope), scope, true);
			}

			return ContextScope.Custom;
		}
	}
}
