using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
	#region AggregateInjectorMemberAccessVisitor

	/// <summary>
	/// Injects 'First' aggregate function in the absence of an aggregate functions,
	/// where it is needed. We need this in order to give a single value.
	/// e.g. 'Fields!Field.Value' becomes 'First(Fields!Field.Value)'
	/// </summary>
	internal class AggregateInjectorMemberAccessVisitor : ExpressionVisitorBase
	{
		#region Members

		/// <summary>
		/// Rebuilds the tree bottom-up. Each VisitLeave pushes the node that replaces the one just
		/// left, and composite nodes pop their children's replacements. Identifier literals and
		/// context expressions push nothing.
		/// </summary>
		private readonly Stack<Expression> _newExpressionStack;
		/// <summary>
		/// Counts how many aggregate calls are currently open. A field access is wrapped only while
		/// this count is zero.
		/// </summary>
		private int _inAggregateFunction;

		#endregion // Members

		#region Methods
		#region Public

		#region Override

		/// <summary>
		/// Called when Integer Literal is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(IntegerLiteral expression)
		{
			// Literals are reused as they are rather than copied into the new tree.
			this._newExpressionStack.Push(expression);
		}

		#region Literals
		/// <summary>
		/// Called when double literal is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(DoubleLiteral expression)
		{
			this._newExpressionStack.Push(expression);
		}

		/// <summary>
		/// Called when Boolean literal is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(BooleanLiteral expression)
		{
			this._newExpressionStack.Push(expression);
		}

		/// <summary>
		/// Called when character literal is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(CharacterLiteral expression)
		{
			this._newExpressionStack.Push(expression);
		}

		/// <summary>
		/// Called when string literal is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(StringLiteral expression)
		{
			this._newExpressionStack.Push(expression);
		}

		#endregion // Literals

		#region FunctionCall, ArgumentCall

		/// <summary>
		/// Called when function call is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitEnter(FunctionCallExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			if (expression.IsAggregate)
			{
				// Only the arguments count as inside the aggregate. A PrimaryExpression is visited
				// before VisitEnter, while the count is still unchanged.
				this._inAggregateFunction++;
			}
		}

		/// <summary>
		/// Called when function call is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(FunctionCallExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			if (expression.IsAggregate)
			{
				this._inAggregateFunction--;
			}

			// The arguments were visited after the primary expression, so their list sits on top
			// of the stack and has to be popped first.
			var arguments = expression.Arguments != null ?
                this._newExpressionStack.Pop() as ArgumentList : null;

			var innerExpression = expression.PrimaryExpression != null ?
                this._newExpressionStack.Pop() : null;

			// FunctionName is taken from the original node because identifier literals leave
			// nothing on the stack.
			var newExpression = new FunctionCallExpression()
			{
				PrimaryExpression = innerExpression,
				FunctionName = expression.FunctionName,
				IsAggregate = expression.IsAggregate,
				Arguments = arguments,
				Scope = expression.Scope
			};

			this._newExpressionStack.Push(newExpression);
		}

		#endregion // FunctionCall, ArgumentCall

        /// <summary>
        /// Called when expression is visited.
        /// </summary>
        /// <param name="expression">The expression.</param>
        public override void VisitLeave(ArgumentList expression)
        {
            DataContract.NotNull(expression, "expession");

            ArgumentList argumentList = new ArgumentList();

            for (int i = 0; i < expression.Arguments.Count; i++)
            {
                // Each argument must leave exactly one item. Popping in reverse and inserting at
                // index 0 restores the order: pushes a, b, c pop as c, b, a and end up as [a, b,
                // c].
                argumentList.Arguments.Insert(0, this._newExpressionStack.Pop());
            }

            this._newExpressionStack.Push(argumentList);
        }

		#region Unary expressions

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(NegationExpression expression)
		{
			DataContract.NotNull(expression, "expession");
			// The operand's replacement is the top item, pushed when that operand was left.
			var internalExpression = this._newExpressionStack.Pop();

			var negationExpression = new NegationExpression()
			{
				InternalExpression = internalExpression,
				ResultType = expression.ResultType,
			};

			this._newExpressionStack.Push(negationExpression);
		}

		#endregion // Unary expressions

		#region MemberAccess

		/// <summary>
		///  Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(MemberAccessExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			// Pops nothing: the node is kept or wrapped whole, so its context and members must
			// leave nothing on the stack.
			bool isAggregateFunctionInjectionRequired = 
				this._inAggregateFunction > 0;

			// Outside any aggregate, a Fields access is wrapped, e.g. Fields!Price.Value becomes
			// First(Fields!Price.Value). Inside Sum(...) it is left alone, and other scopes are
			// never wrapped. InnerExpression must be set whenever the count is zero.
			if (!isAggregateFunctionInjectionRequired &&
				expression.InnerExpression.Scope == ContextScope.Fields)
			{
				ArgumentList argumentList = new ArgumentList();
				argumentList.Add(expression);

				FunctionCallExpression aggregateFunction = 	(FunctionCallExpression)AstBuilder
					.BuildFunctionCall(
					new IdentifierLiteral()
					{
						Value = "First"
					},
					argumentList);

				// Marked as aggregate and given the field's result type, so the wrapper carries
				// the same type as the value it replaces.
				aggregateFunction.IsAggregate = true;
				aggregateFunction.ResultType = expression.ResultType;

				this._newExpressionStack.Push(aggregateFunction);
			}
			else
			{
				// The original node is pushed, not a copy.
				this._newExpressionStack.Push(expression);
			}
		}

		#endregion // MemberAccess

		#region BinaryExpressions

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(EqualExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			// Each binary handler creates a fresh node of the same kind that carries only the
			// result type. VisitBinary then fills in both operands.
			VisitBinary(new EqualExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(DifferentExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new DifferentExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(EqualOrGreaterThanExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new EqualOrGreaterThanExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(EqualOrLessThanExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new EqualOrLessThanExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(GreaterThanExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new GreaterThanExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}
		
		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(LessThanExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new LessThanExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(AddExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new AddExpression()
				{ ResultType = expression.ResultType }
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(SubstractExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new SubstractExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(MultiplyExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new MultiplyExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(DivideExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			// The integer-division choice is carried over through the constructor argument.
			VisitBinary(new DivideExpression(expression.Operator == Operators.IntegerDivision)
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(ModulusExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new ModulusExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(LeftShiftExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new LeftShiftExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(RightShiftExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new RightShiftExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}
		
		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(LikeExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new LikeExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(IsExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new IsExpression()
				{
					ResultType = expression.ResultType
				}
			);			
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(AndExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			// ShortCircuit is copied as well, so the rebuilt node keeps the original evaluation
			// mode.
			VisitBinary(new AndExpression()
				{
					ShortCircuit = expression.ShortCircuit,
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(OrExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new OrExpression()
				{
					ShortCircuit = expression.ShortCircuit,
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(XorExpression expression)
		{
			DataContract.NotNull(expression, "expession");

			VisitBinary(new XorExpression()
				{
					ResultType = expression.ResultType
				}
			);
		}

		/// <summary>
		/// Called when expression is visited.
		/// </summary>
		/// <param name="expression">The expression.</param>
		public override void VisitLeave(NotExpression expression)
		{
			DataContract.NotNull(expression, "expession");
			// Not has a single operand, so it pops one item, like negation.
			var internalExpression = this._newExpressionStack.Pop();

			var notExpression = new NotExpression()
			{
				InternalExpression = internalExpression,
				ResultType = expression.ResultType
			};

			this._newExpressionStack.Push(notExpression);
		}

		#endregion // BinaryExpressions

		#endregion
		#endregion
		#endregion // Methods

		#region Methods
		#region Constructors

		#region Internal

		/// <summary>
		/// Initialize an instance of <see cref="AggregateInjectorMemberAccessVisitor"/>
		/// </summary>
		internal AggregateInjectorMemberAccessVisitor()
		{
			// A new visitor starts with an empty stack and a zero count. Visit leaves both in that
			// state when every node pushes its share.
			this._newExpressionStack = new Stack<Expression>();
			this._inAggregateFunction = 0;
		}

		#endregion
		#endregion
		#endregion // Methods

		#region Methods
		#region Internal

		/// <summary>
		/// Visits the specified expression.
		/// It replaces the specified expression with a new one or returns the original in the cases
		/// where the visiting process doesn't change it !
		/// </summary>
		/// <param name="expression">The expression.</param>
		internal Expression Visit(Expression expression)
		{
			DataContract.NotNull(expression, "expression");
			expression.Accept(this);

			// check is there aggregate function injection
			// if there is not, return the original instance
			if (this._newExpressionStack.Count <= 0)
			{
				// The stack is empty only when the root pushes nothing, e.g. a bare context
				// expression. Any other root comes back rebuilt, even when no First was added.
				return expression;
			}
			
			// The root's replacement is the last item pushed.
			return this._newExpressionStack.Pop();
		}

		#endregion
		#endregion

		#region Methods
		#region Private

		/// <summary>
		/// Visits the binary.
		/// </summary>
		/// <param name="expression">The expression.</param>
		private void VisitBinary(BinaryExpression expression)
		{
			// The right operand was left last, so it is on top. Popping it first keeps
			// subtraction, division and shifts in order: for a - b, right = b and left = a.
			var rightOperand = this._newExpressionStack.Pop();
			var leftOperand = this._newExpressionStack.Pop();

			expression.LeftOperand = leftOperand;
			expression.RightOperand = rightOperand;
			this._newExpressionStack.Push(expression);
		}

		#endregion
		#endregion
	}

	#endregion // AggregateInjectorMemberAccessVisitor
}
