namespace Synetors.Reports.Expressions
{
	/// <summary>
	/// Represents a function call. A function call can be called from the context scope (e.g. Global)
	/// , or if a function is an aggregate function it can be called from the Fields default member
	/// , or from a field expression (e.g. Fields!FieldName).
	/// <example>Fields!FirstName.Last()</example>
	/// </summary>
	internal class FunctionCallExpression : Expression
	{
		#region Accessors

		/// <summary>
		/// Gets or sets the primary expression.
		/// </summary>
		/// <value>The primary expression.</value>
		internal Expression PrimaryExpression
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the function.
		/// </summary>
		/// <value>The name of the function.</value>
		internal IdentifierLiteral FunctionName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the arguments.
		/// </summary>
		/// <value>The arguments.</value>
		internal ArgumentList Arguments
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this function call is an aggregate.
		/// </summary>
		internal bool IsAggregate
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the scope.
		/// </summary>
		internal string Scope
		{
			get;
			set;
		}

		#endregion  // Accessors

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
				// True if the call itself is an aggregate or any argument holds one. An aggregate
				// within PrimaryExpression is not considered.
				return (this.Arguments != null && this.Arguments.ContainsAggregates)
					|| this.IsAggregate;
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
				// Depends only on the children; being an aggregate does not by itself require post
				// processing.
				return (this.PrimaryExpression != null && this.PrimaryExpression.RequiresPostProcessing)
					|| (this.Arguments != null && this.Arguments.RequiresPostProcessing);
			}
		}

		#endregion // Expression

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
			// Debug form, e.g. Sum(1) with no primary expression prints as ().F<Id<Sum>>(1).
			return "(" + this.PrimaryExpression + ")" + ".F<" + this.FunctionName + ">(" + this.Arguments + ")";
		}

		#endregion
		#endregion
		#endregion // Methods

		#region Expression

		/// <summary>
		/// Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
        internal override void Accept(IExpressionVisitor visitor)
		{
			// PrimaryExpression is visited before VisitEnter, outside this call's enter and leave.
			// The arguments follow it, which is why the injector pops the arguments first.
			if (this.PrimaryExpression != null)
			{
				this.PrimaryExpression.Accept(visitor);
			}

			visitor.VisitEnter(this);

			if (this.Arguments != null)
			{
				this.Arguments.Accept(visitor);
			}

			visitor.VisitLeave(this);
		}

		#endregion
	}
}
