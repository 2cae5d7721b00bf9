using System;

namespace Synetors.Reports.Expressions
{
	#region BooleanLiteral

	/// <summary>
	/// Represents a Boolean literal.
	/// </summary>
	internal class BooleanLiteral : Literal<Boolean>
	{
		#region Expression

		/// <summary>
		/// Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
		internal override void Accept(IExpressionVisitor visitor)
		{
			// Leaf node: visitors get VisitEnter immediately followed by VisitLeave, with nothing
			// in between.
			visitor.VisitEnter(this);
			visitor.VisitLeave(this);
		}

		#endregion
	}

	#endregion
}
