/*
 * Defines the expression-tree node types. The abstract Expression base carries the inferred result
 * type, the source tokens, a result slot and the visitor entry point. Equality and hashing are
 * based on the case-insensitive text of ToString. ToOriginalString rebuilds the source text with
 * its line and column layout from the token positions. BinaryExpression holds two operands and an
 * Operators value, and its Create factory maps operator text to a concrete subclass. Each concrete
 * subclass sets its Operator in the constructor and visits enter, left subtree, right subtree,
 * leave.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A base class for all classes that represent an expression in an AST
    /// </summary>
    internal abstract class Expression
    {
        /// <summary>
        /// Each node type answers this itself; binary nodes combine the answers of their operands.
        /// </summary>
        internal abstract bool ContainsAggregates { get; }

        #region Data
		internal IType ResultType { get; set; }

        /// <summary>
        /// False for leaf nodes; a binary node reports true if either operand does.
        /// </summary>
        internal virtual bool RequiresPostProcessing { get { return false; } }

        /// <summary>
        /// Tokens with line and column positions; ToOriginalString lays them back out from these
        /// positions.
        /// </summary>
        internal IList<Token> TokenInfo { get; set; }

        /// <summary>
        /// A slot for a computed value. No code here writes it.
        /// </summary>
        internal object Result { get; set; }
        #endregion Data

        #region Methods

        internal abstract void Accept(IExpressionVisitor visitor);

		/// <summary>
		/// Determines whether the specified objects are equal.
		/// </summary>
		/// <param name="obj">An expression to compare with the current expression.</param>
		/// <returns>true if the specified objects are equal; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
            // Null or a non-Expression object is never equal.
            var hasOut = obj as Expression;
            if (hasOut == null)
				return false;

		    // Compares rendered text and ignores case, so nodes whose ToString output differs only
		    // in case, such as "Plus(a, b)" and "PLUS(A, B)", are equal.
		    return ToString().Equals(obj.ToString(), StringComparison.OrdinalIgnoreCase);
		}

        /// <summary>
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms 
        /// </summary>
        /// <returns>A hash code for the current expression.</returns>
        public override int GetHashCode()
        {
            // Hashes the upper-cased text, so strings that differ only in case give the same hash,
            // in line with the case-insensitive comparison in Equals.
            return ToString().ToUpperInvariant().GetHashCode();
        }

        internal virtual string ToOriginalString()
        {
            // Without tokens there is no layout to rebuild, and an empty string is returned.
            if (this.TokenInfo == null || this.TokenInfo.Count == 0)
                return string.Empty;

            var output = new StringBuilder();

            // Rows and columns start at 1, the same numbering as the token positions.
            int currentRow = 1, currentCol = 1;
            for (int i = 0; i < this.TokenInfo.Count; i++)
            {
                Token t = this.TokenInfo[i];

                // Emits one line break for each row skipped, then resets the column, because token
                // columns count from the start of their own line.
                if (t.line > currentRow)
                {
                    for (int r = 0; r < (t.line - currentRow); r++)
                    {
                        output.AppendLine();
                    }
                    currentRow = t.line;
                    currentCol = 1;
                }

                // Pads with spaces up to the token's column. A token at or before the current
                // column gets no separator. Example: "a" at (1,1), "+" at (1,3) and "b" at (2,5)
                // give "a +", then a line break and four spaces, then "b".
                if (t.col > currentCol)
                {
                    output.Append(' ', (t.col - currentCol));
                    currentCol += (t.col - currentCol);
                }

                output.Append(t.val);
                // Advances the column past the token text so the next gap is measured from its
                // end.
                currentCol += t.val.Length;
            }

            return output.ToString();
        }
        #endregion Methods
    }

    /// <summary>
    /// A base class for all classes that represent a binary expressions in an AST
    /// </summary>
    internal abstract class BinaryExpression : Expression
    {
        internal Expression LeftOperand { get; set; }

        internal Operators Operator { get; set; }

        internal Expression RightOperand { get; set; }

        internal Expression Parent { get; set; }

        /// <summary>
        /// Prefix form using the enum member name, for example "Equal(x, 1)". Equals and
        /// GetHashCode depend on this text.
        /// </summary>
        public override string ToString()
        {
            return Operator + "(" + LeftOperand + ", " + RightOperand + ")";
        }

        /// <summary>
        /// Creates a particular expression given an operator.
        /// </summary>
        /// <param name="operator">Operator to use for building the corresponding expression.</param>
        /// <returns>A binary expression of the particular type for the given operator.</returns>
        internal static BinaryExpression Create(string @operator)
        {
            DataContract.NotNull(@operator, "@operator");
            // Upper-cased with the invariant culture so word operators match in any case
            // ("andalso", "Mod"). Symbol operators are not changed by this.
            switch (@operator.ToUpper(CultureInfo.InvariantCulture))
            {
                //Comparison operators
                case "=":
                    return new EqualExpression();
                case "<>":
                    return new DifferentExpression();
                case ">=":
                    return new EqualOrGreaterThanExpression();
                case "<=":
                    return new EqualOrLessThanExpression();
                case "<":
                    return new LessThanExpression();
                case ">":
                    return new GreaterThanExpression();

                //Boolean operators
                case "AND":
                    return new AndExpression();
                case "ANDALSO":
                    // Reuses AndExpression. The constructor sets And first, and the initializer
                    // then overrides it with AndAlso and turns ShortCircuit on.
                    return new AndExpression
                               {Operator = Operators.AndAlso, ShortCircuit = true};
                case "OR":
                    return new OrExpression();
                case "ORELSE":
                    // OrElse likewise reuses OrExpression with ShortCircuit turned on.
                    return new OrExpression { Operator = Operators.OrElse, ShortCircuit = true };
                case "XOR":
                    return new XorExpression();


                //Arithmetic operators
                case "+":
                    return new AddExpression();
                case "-":
                    return new SubstractExpression();
                case "*":
                    return new MultiplyExpression();
                case "/":
                    // Both division symbols share one class, and the flag picks Division for "/"
                    // or IntegerDivision for "\".
                    return new DivideExpression(false);
                case "\\":
                    return new DivideExpression(true);
                case "MOD":
                    return new ModulusExpression();

                //Symbolic operators
                case "LIKE":
                    return new LikeExpression();
                case "IS":
                    return new IsExpression();
                case "<<":
                    return new LeftShiftExpression();
                case ">>":
                    return new RightShiftExpression();

                default:
                    // Any text without a matching case, including null after the NotNull check,
                    // ends here or earlier with an exception.
                    throw new NotSupportedException();
            }
        }

        internal override bool ContainsAggregates
        {
            get
            {
                // True if either subtree contains an aggregate; the result is evaluated again on
                // each read.
                return this.LeftOperand.ContainsAggregates
                       || this.RightOperand.ContainsAggregates;
            }
        }

        internal override bool RequiresPostProcessing
        {
            get
            {
                return LeftOperand.RequiresPostProcessing || RightOperand.RequiresPostProcessing;
            }
        }
    }

    #region Arithmetic operators
    internal class AddExpression : BinaryExpression
    {

        public AddExpression()
        {
            Operator = Operators.Plus;
        }

        /// <summary>
        /// Pre-order enter, then the left and right subtrees, then leave, so a visitor sees both
        /// operands completed before VisitLeave for this node.
        /// </summary>
        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class SubstractExpression : BinaryExpression
    {
        public SubstractExpression()
        {
            Operator = Operators.Minus;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class MultiplyExpression : BinaryExpression
    {
        public MultiplyExpression()
        {
            Operator = Operators.Multiplication;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    /// <summary>
    /// One class for both division kinds; the constructor argument chooses the Operator value.
    /// </summary>
    internal class DivideExpression : BinaryExpression
    {
        public DivideExpression(bool isIntegerDivision)
        {
            Operator = isIntegerDivision ? Operators.IntegerDivision : Operators.Division;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class ModulusExpression : BinaryExpression
    {
        public ModulusExpression()
        {
            Operator = Operators.Mod;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class LeftShiftExpression : BinaryExpression
    {
        public LeftShiftExpression()
        {
            Operator = Operators.LeftShift;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class RightShiftExpression : BinaryExpression
    {
        public RightShiftExpression()
        {
            Operator = Operators.RightShift;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class LikeExpression : BinaryExpression
    {
        public LikeExpression()
        {
            Operator = Operators.Like;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    /// <summary>
    /// Produced by Create for the keyword IS.
    /// </summary>
    internal class IsExpression : BinaryExpression
    {
        public IsExpression()
        {
            Operator = Operators.Is;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }
    #endregion

    /// <summary>
    /// A base class for all classes that represent a boolean binary expressions in an AST
    /// </summary>
    internal abstract class BooleanBinaryExpression : BinaryExpression
    {
        /// <summary>
        /// Set to true only by Create for ANDALSO and ORELSE; AND, OR and XOR leave it false.
        /// </summary>
        internal bool ShortCircuit { get; set; }
    }

    #region Boolean operators
    internal class AndExpression : BooleanBinaryExpression
    {
        public AndExpression()
        {
            Operator = Operators.And;
        }

        /// <summary>
        /// The node itself always visits both operands; whether the right side is evaluated is up
        /// to the visitor, which can read ShortCircuit.
        /// </summary>
        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class OrExpression : BooleanBinaryExpression
    {
        public OrExpression()
        {
            Operator = Operators.Or;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class XorExpression : BooleanBinaryExpression
    {
        public XorExpression()
        {
            Operator = Operators.Xor;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }
    #endregion

    #region Comparisons operators
    /// <summary>
    /// Produced by Create for "="; "&lt;&gt;" maps to DifferentExpression.
    /// </summary>
    internal class EqualExpression : BinaryExpression
    {
        public EqualExpression()
        {
            this.Operator = Operators.Equal;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class DifferentExpression : BinaryExpression
    {
        public DifferentExpression()
        {
            Operator = Operators.Different;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class EqualOrGreaterThanExpression : BinaryExpression
    {
        public EqualOrGreaterThanExpression()
        {
            Operator = Operators.EqualOrGreaterThan;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class EqualOrLessThanExpression : BinaryExpression
    {
        public EqualOrLessThanExpression()
        {
            Operator = Operators.EqualOrLessThan;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class GreaterThanExpression : BinaryExpression
    {
        public GreaterThanExpression()
        {
            Operator = Operators.GreaterThan;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }

    internal class LessThanExpression : BinaryExpression
    {
        public LessThanExpression()
        {
            Operator = Operators.LessThan;
        }

        internal override void Accept(IExpressionVisitor visitor)
        {
            visitor.VisitEnter(this);
            this.LeftOperand.Accept(visitor);
            this.RightOperand.Accept(visitor);
            visitor.VisitLeave(this);
        }
    }
    #endregion
}
