namespace Synetors.Reports.Expressions
{
	#region IdentifierLiteral

	/// <summary>
	/// Represents a Identifier literal.
	/// </summary>
	internal class IdentifierLiteral : Literal<string>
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
			// Tags identifiers, e.g. Sum prints as Id<Sum>, which keeps them apart from quoted
			// string literals in tree dumps.
			return "Id<" + Value + ">";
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
			// Leaf node: VisitLeave follows VisitEnter directly, with no children visited.
			visitor.VisitEnter(this);
			visitor.VisitLeave(this);
		}

		#endregion

		#endregion
	}

	#endregion
}
