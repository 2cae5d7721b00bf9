using System;

namespace Synetors.Reports.Expressions
{
	#region DoubleLiteral

	/// <summary>
	/// Represents a double literal.
	/// </summary>
	internal class DoubleLiteral : Literal<Double>
	{
		#region Expression

		/// <summary>
		/// Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
		internal override void Accept(IExpressionVisitor visitor)
		{
			// Leaf node with no children, so VisitLeave follows VisitEnter directly.
			visitor.VisitEnter(this);
			visitor.VisitLeave(this);
		}

		#endregion
	}

	#endregion
}
