using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
	/// <summary>
	/// Represents a list of arguments for a function call.
	/// </summary>
	internal class ArgumentList : Expression
	{
		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			// Arguments are joined with commas in order, e.g. "1, 2". An empty list yields an
			// empty string.
			StringBuilder builder = new StringBuilder();
			bool valueSetted = false;

			foreach (Expression argument in this.Arguments)
			{
				if (valueSetted)
				{
					builder.Append(", ");
				}

				builder.Append(argument);
				valueSetted = true;
			}

			return builder.ToString();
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
				// False for an empty list; true as soon as any argument holds an aggregate.
				return this.Arguments.Any(argument => argument.ContainsAggregates);
			}
		}

		/// <summary>
		/// Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
        internal override void Accept(IExpressionVisitor visitor)
		{
			visitor.VisitEnter(this);

			// Arguments are visited left to right. The aggregate injector relies on this order
			// when it pops their replacements back.
			foreach (var argument in this.Arguments)
			{
				argument.Accept(visitor);
			}

			visitor.VisitLeave(this);
		}

		/// <summary>
		/// Initializes an instance of <see cref="ArgumentList"/>
		/// </summary>
		internal ArgumentList()
			: base()
		{
			// Starts empty so Add and the queries work without a null check.
			this.Arguments = new List<Expression>();
		}

		/// <summary>
		/// Gets the argument list.
		/// </summary>
		/// <value>The argument list.</value>
		internal IList<Expression> Arguments
		{
			get;
			set;
		}

		/// <summary>
		/// Add an argument.
		/// </summary>
		internal void Add(Expression argument)
		{
			this.Arguments.Add(argument);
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
				// False for an empty list.
				return this.Arguments.Any(argument => argument.RequiresPostProcessing);
			}
		}
	}
}
