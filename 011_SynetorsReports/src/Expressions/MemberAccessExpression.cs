using System.Collections.Generic;
using System.Text;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Represents a member access expression. Instancing 'Fields!FirstName.Value' will result in
    /// an instance of this class with 'InnerExpression' == 'Fields' and 'Members' == [FirstName, Value].
    /// </summary>
    /// <remarks>
    /// Note that 'Fields!FirstName' is going to be accessed as a Dictionary.
    /// </remarks>
    internal class MemberAccessExpression : Expression
    {
        /// <summary>
        /// Gets or sets the inner expression.
        /// </summary>
        /// <value>The inner expression.</value>
        internal ContextExpression InnerExpression
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the member path in access order, e.g. for Fields!FirstName.Value the entry for
        /// FirstName comes before the one for Value.
        /// </summary>
        internal IList<Expression> Members
        {
            get;
            set;
        }

        /// <summary>
        /// Initialize an instance of <see cref="MemberAccessExpression"/>
        /// </summary>
        public MemberAccessExpression()
            : base()
        {
            this.Members = new List<Expression>();
        }

        /// <summary>
        /// Adds the member.
        /// </summary>
        /// <param name="expression">The expression.</param>
        public void AddMember(Expression expression)
        {
            this.Members.Add(expression);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Appending a null inner expression adds nothing, so the text then starts with a dot.
            builder.Append(this.InnerExpression);

            foreach (var member in this.Members)
            {
                builder.Append(".");
                builder.Append(member);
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
                // Always false; any aggregate wrapping happens around this node, never within it.
                return false;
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
                // Only the context decides; the members are not consulted.
                if (this.InnerExpression == null)
                {
                    return false;
                }

                return this.InnerExpression.RequiresPostProcessing;
            }
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        internal override void Accept(IExpressionVisitor visitor)
        {
            // Unlike a function call, VisitEnter comes before any child, then the context, then
            // the members in order.
            visitor.VisitEnter(this);

            if (this.InnerExpression != null)
            {
                this.InnerExpression.Accept(visitor);
            }

            foreach (var member in this.Members)
            {
                member.Accept(visitor);
            }

            visitor.VisitLeave(this);
        }
    }
}
