namespace Synetors.Reports.Expressions
{
	/// <summary>
	/// Represents a Not expression. Instead of deriving it from 'UnaryExpression' we choose to
	/// show it as a function call (user visible).
	/// <example><B>Not</B> (condition)</example>
	/// </summary>
	internal class NotExpression : Expression
	{
		#region Accessors
		#region Public

		/// <summary>
		/// Gets or sets the internal expression.
		/// </summary>
		internal Expression InternalExpression
		{
			get;
			set;
		}

		#endregion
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
			// Debug form, e.g. NOT(True).
			return "NOT(" + this.InternalExpression + ")";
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
				// InternalExpression must be set; both queries defer to it without a null check.
				return this.InternalExpression.ContainsAggregates;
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
				return this.InternalExpression.RequiresPostProcessing;
			}
		}

		/// <summary>
		/// Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
        internal override void Accept(IExpressionVisitor visitor)
		{
			visitor.VisitEnter(this);
			// The operand is visited between enter and leave, so a stack-based visitor finds its
			// result on top in VisitLeave.
			this.InternalExpression.Accept(visitor);
			visitor.VisitLeave(this);
		}

		#endregion
		#endregion
	}
}
