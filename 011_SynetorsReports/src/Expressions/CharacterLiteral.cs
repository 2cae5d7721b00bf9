using System;

namespace Synetors.Reports.Expressions
{
	#region CharacterLiteral

	/// <summary>
	/// Represents a character literal.
	/// </summary>
	internal class CharacterLiteral : Literal<char>
	{
		#region Methods
		#region Public
		#region Override

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			// Wraps the character in single quotes, e.g. x prints as 'x', mirroring the double
			// quotes used for string literals.
			return "'" + Value + "'";
		}

		#endregion
		#endregion

		#region Expression

		/// <summary>
		/// Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
		internal override void Accept(IExpressionVisitor visitor)
		{
			// Leaf node: VisitLeave follows VisitEnter with no children in between.
			visitor.VisitEnter(this);
			visitor.VisitLeave(this);
		}

		#endregion

		#endregion
	}

	#endregion
}
