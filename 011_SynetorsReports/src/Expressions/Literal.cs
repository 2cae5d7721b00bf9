namespace Synetors.Reports.Expressions
{
	#region Literal

	/// <summary>
	/// Represents a literal.
	/// </summary>
	internal abstract class Literal<T> : Expression
	{
		#region Accessors
		#region Property

		/// <summary>
		/// Gets the value.
		/// </summary>
		internal T Value
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the token.
		/// </summary>
		internal Token Token
		{
			get;
			set;
		}

		#endregion

		#endregion

		#region Expression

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
				// A constant never holds an aggregate call.
				return false;
			}
		}

		#endregion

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
			// Strings, characters and identifiers override this with a marked form. Booleans and
			// numbers print their raw value, e.g. True or 42.
			return Value.ToString();
		}

		#endregion
		#endregion

		#endregion
	}

	#endregion
}
