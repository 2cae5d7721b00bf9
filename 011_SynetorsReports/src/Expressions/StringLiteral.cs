namespace Synetors.Reports.Expressions
{
	#region StringLiteral

	/// <summary>
	/// Represents a string literal.
	/// </summary>
	internal class StringLiteral : Literal<string>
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
			// Wraps the value in double quotes, e.g. abc prints as "abc". Quotes inside the value
			// are left as they are.
			return "\"" + Value + "\"";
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
			// Leaf node with no children, so VisitLeave follows VisitEnter directly.
			visitor.VisitEnter(this);
			visitor.VisitLeave(this);
		}

		#endregion

		#endregion
	}

	#endregion
}
