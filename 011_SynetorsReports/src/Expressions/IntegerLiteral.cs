using System;

namespace Synetors.Reports.Expressions
{
	#region IntegerLiteral

	/// <summary>
	/// Represents an integer literal.
	/// </summary>
	internal class IntegerLiteral : Literal<Int64>
	{
		#region Expression

		/// <summary>
		/// Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
		internal override void Accept(IExpressionVisitor visitor)
		{
			// Integer literals are held as Int64. As a leaf, enter and leave come back to back.
			visitor.VisitEnter(this);
			visitor.VisitLeave(this);
		}

		#endregion
	}

	#endregion
}
