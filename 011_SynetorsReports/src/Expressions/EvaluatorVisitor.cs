#pragma warning disable 1591 // Warning CS1591: Missing XML comment for publicly visible type or member 

#pragma warning disable 1587 // Warning CS1587: XML comment is not placed on a valid language element

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Text;
using LinqExpression = System.Linq.Expressions.Expression;

namespace Synetors.Reports.Expressions
{
	/// <summary>
	/// Class that represents a visitor to navigate the expression tree from the inner expressions to the root one.
	/// </summary>
	/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
	/// <threadsafety static="true" instance="false"/>
	internal class EvaluatorVisitor : ExpressionVisitorBase
	{
		#region Constants

		private const char Space = ' ';
		private const char Enter = '\n';
		private const char CarriageReturn = '\r';
		private const char Tab = '\t';

		#endregion Constants

		#region Fields

		/// <summary>CustomFunctionCall.Evaluate(owner, args), as a custom function is called.</summary>
		protected static readonly System.Reflection.MethodInfo CustomEvaluateMethod = typeof(CustomFunctionCall).GetMethod("Evaluate", new[] { typeof(object), typeof(object[]) });

		protected readonly Stack<LambdaExpression> _lambdaStack;
		protected readonly Stack<ParameterExpression> _parameterStack;
		private readonly IEvaluationContext _context;
		private readonly ErrorManager _errorManager;

		/// <summary>
		/// The value before each member access is saved and restored on leaving it, so leaving a
		/// nested access keeps the outer access's flag.
		/// </summary>
		private bool _accessingMember = false;
		private readonly Stack<bool> _accessingMemberStack = new Stack<bool>();

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="EvaluatorVisitor"/> class.
		/// </summary>
		/// <param name="context">Context used during the navigation.</param>
		/// <param name="errorManager">Error manager.</param>
		internal EvaluatorVisitor(IEvaluationContext context, ErrorManager errorManager)
		{
			// The context's expression cache must exist before any evaluation. Other members are
			// not checked here.
			DataContract.NotNull(context, "context");
			DataContract.NotNull(context.ExpressionCache, "context.ExpressionCache");
			DataContract.NotNull(errorManager, "errorManager");

			_context = context;
			_errorManager = errorManager;

			_lambdaStack = new Stack<LambdaExpression>();
			_parameterStack = new Stack<ParameterExpression>();
		} 

		#endregion Constructors

		#region Methods

		#region Constants

		#region VisitLeave

		#region VisitLeave(IntegerLiteral expression)

		/// <summary>
		/// Method to visit constant literals.
		/// </summary>
		/// <param name="expression">Literal expression with the value.</param>
		/// <seealso cref="Synetors.Reports.Expressions.IntegerLiteral"/>
		/// <seealso cref="Synetors.Reports.Expressions.Literal{T}"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(IntegerLiteral expression)
		{
			ResolveConstant(expression);
		} 

		#endregion VisitLeave(IntegerLiteral expression)

		#region VisitLeave(DoubleLiteral expression)

		/// <summary>
		/// Method to visit constant literals.
		/// </summary>
		/// <param name="expression">Literal expression with the value.</param>
		/// <seealso cref="Synetors.Reports.Expressions.DoubleLiteral"/>
		/// <seealso cref="Synetors.Reports.Expressions.Literal{T}"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(DoubleLiteral expression)
		{
			ResolveConstant(expression);
		} 

		#endregion VisitLeave(DoubleLiteral expression)

		#region VisitLeave(BooleanLiteral expression)

		/// <summary>
		/// Method to visit constant literals.
		/// </summary>
		/// <param name="expression">Literal expression with the value.</param>
		/// <seealso cref="Synetors.Reports.Expressions.BooleanLiteral"/>
		/// <seealso cref="Synetors.Reports.Expressions.Literal{T}"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(BooleanLiteral expression)
		{
			ResolveConstant(expression);
		} 

		#endregion VisitLeave(BooleanLiteral expression)

		#region VisitLeave(CharacterLiteral expression)

		/// <summary>
		/// Method to visit constant literals.
		/// </summary>
		/// <param name="expression">Literal expression with the value.</param>
		/// <seealso cref="Synetors.Reports.Expressions.CharacterLiteral"/>
		/// <seealso cref="Synetors.Reports.Expressions.Literal{T}"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(CharacterLiteral expression)
		{
			ResolveConstant(expression);
		} 

		#endregion VisitLeave(CharacterLiteral expression)

		#region VisitLeave(StringLiteral expression)

		/// <summary>
		/// Method to visit constant literals.
		/// </summary>
		/// <param name="expression">Literal expression with the value.</param>
		/// <seealso cref="Synetors.Reports.Expressions.StringLiteral"/>
		/// <seealso cref="Synetors.Reports.Expressions.Literal{T}"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(StringLiteral expression)
		{
			ResolveConstant(expression);
		} 

		#endregion VisitLeave(StringLiteral expression)

		#endregion VisitLeave

		#endregion Constants

		#region Operators

		#region VisitLeave

		#region VisitLeave(NegationExpression expression)

		/// <summary>
		/// Resolve a negation expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.NegationExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(NegationExpression expression)
		{
			ResolveUnary(EvaluatorHelper.NegateMethod);
		} 

		#endregion VisitLeave(NegationExpression expression)

		#region VisitLeave(NotExpression expression)

		/// <summary>
		/// Resolve a not expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.NotExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(NotExpression expression)
		{
			ResolveUnary(EvaluatorHelper.NotMethod);
		} 

		#endregion VisitLeave(NotExpression expression)

		#region VisitLeave(AddExpression expression)

		/// <summary>
		/// Resolve an add expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.AddExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(AddExpression expression)
		{
			ResolveBinary(EvaluatorHelper.AddMethod, false);
		} 

		#endregion VisitLeave(AddExpression expression)

		#region VisitLeave(SubstractExpression expression)

		/// <summary>
		/// Resolve a substract expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.SubstractExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(SubstractExpression expression)
		{
			ResolveBinary(EvaluatorHelper.SubtractMethod, false);
		} 

		#endregion VisitLeave(SubstractExpression expression)

		#region VisitLeave(MultiplyExpression expression)

		/// <summary>
		/// Resolve a multiply expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.MultiplyExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(MultiplyExpression expression)
		{
			ResolveBinary(EvaluatorHelper.MultiplyMethod, false);
		} 

		#endregion VisitLeave(MultiplyExpression expression)

		#region VisitLeave(DivideExpression expression)

		/// <summary>
		/// Resolve a divide expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.DivideExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(DivideExpression expression)
		{
			// A null expression falls back to ordinary division.
			ResolveBinary(expression != null && expression.Operator == Operators.IntegerDivision ? EvaluatorHelper.IntegralDivideMethod : EvaluatorHelper.DivideMethod, false);
		} 

		#endregion VisitLeave(DivideExpression expression)

		#region VisitLeave(ModulusExpression expression)

		/// <summary>
		/// Resolve a modulus expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.ModulusExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(ModulusExpression expression)
		{
			ResolveBinary(EvaluatorHelper.ModuloMethod, false);
		} 

		#endregion VisitLeave(ModulusExpression expression)

		#region VisitLeave(LeftShiftExpression expression)

		/// <summary>
		/// Resolve a left shift expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.LeftShiftExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(LeftShiftExpression expression)
		{
			ResolveBinary(EvaluatorHelper.LeftShiftMethod, false);
		} 

		#endregion VisitLeave(LeftShiftExpression expression)

		#region VisitLeave(RightShiftExpression expression)

		/// <summary>
		/// Resolve a right shift expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.RightShiftExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(RightShiftExpression expression)
		{
			ResolveBinary(EvaluatorHelper.RightShiftMethod, false);
		} 

		#endregion VisitLeave(RightShiftExpression expression)

		#region VisitLeave(EqualExpression expression)

		/// <summary>
		/// Resolve an equal expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.EqualExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(EqualExpression expression)
		{
			ResolveBinary(EvaluatorHelper.EqualMethod, false);
		} 

		#endregion VisitLeave(EqualExpression expression)

		#region VisitLeave(DifferentExpression expression)

		/// <summary>
		/// Resolve a different expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.DifferentExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(DifferentExpression expression)
		{
			ResolveBinary(EvaluatorHelper.NotEqualMethod, false);
		} 

		#endregion VisitLeave(DifferentExpression expression)

		#region VisitLeave(EqualOrGreaterThanExpression expression)

		/// <summary>
		/// Resolve an equal or greater than expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.EqualOrGreaterThanExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(EqualOrGreaterThanExpression expression)
		{
			ResolveBinary(EvaluatorHelper.GreaterThanOrEqualMethod, false);
		} 

		#endregion VisitLeave(EqualOrGreaterThanExpression expression)

		#region VisitLeave(EqualOrLessThanExpression expression)

		/// <summary>
		/// Resolve an equal or less than expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.EqualOrLessThanExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(EqualOrLessThanExpression expression)
		{
			ResolveBinary(EvaluatorHelper.LessThanOrEqualMethod, false);
		} 

		#endregion VisitLeave(EqualOrLessThanExpression expression)

		#region VisitLeave(GreaterThanExpression expression)

		/// <summary>
		/// Resolve a greater than expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.GreaterThanExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(GreaterThanExpression expression)
		{
			ResolveBinary(EvaluatorHelper.GreaterThanMethod, false);
		} 

		#endregion VisitLeave(GreaterThanExpression expression)

		#region VisitLeave(LessThanExpression expression)

		/// <summary>
		/// Resolve a less than expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.LessThanExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(LessThanExpression expression)
		{
			ResolveBinary(EvaluatorHelper.LessThanMethod, false);
		}

		#endregion VisitLeave(LessThanExpression expression)

		#region VisitLeave(AndExpression expression)

		/// <summary>
		/// Resolve an and expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <exception cref="ArgumentNullException"><paramref name="expression"/> is null.</exception>
		/// <seealso cref="Synetors.Reports.Expressions.AndExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(AndExpression expression)
		{
			DataContract.NotNull(expression, "expression");
			if (expression.ShortCircuit)
			{
				// The true flag selects the lazy path, which passes compiled operand delegates so
				// the right side can be skipped.
				ResolveBinary(EvaluatorHelper.LazyAndMethod, true);
			}
			else
			{
				ResolveBinary(EvaluatorHelper.AndMethod, false);
			}
		}

		#endregion VisitLeave(AndExpression expression)

		#region VisitLeave(OrExpression expression)

		/// <summary>
		/// Resolve an or expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <exception cref="ArgumentNullException"><paramref name="expression"/> is null.</exception>
		/// <seealso cref="Synetors.Reports.Expressions.OrExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(OrExpression expression)
		{
			DataContract.NotNull(expression, "expression");
			if (expression.ShortCircuit)
			{
				ResolveBinary(EvaluatorHelper.LazyOrMethod, true);
			}
			else
			{
				ResolveBinary(EvaluatorHelper.OrMethod, false);
			}
		} 

		#endregion VisitLeave(OrExpression expression)

		#region VisitLeave(XorExpression expression)

		/// <summary>
		/// Resolve a xor expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.XorExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(XorExpression expression)
		{
			ResolveBinary(EvaluatorHelper.XorMethod, false);
		}

		#endregion VisitLeave(XorExpression expression)

		#region VisitLeave(LikeExpression expression)

		/// <summary>
		/// Resolve a like expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.LikeExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(LikeExpression expression)
		{
			ResolveBinary(EvaluatorHelper.LikeMethod, false);
		} 

		#endregion VisitLeave(LikeExpression expression)

		#region VisitLeave(IsExpression expression)

		/// <summary>
		/// Resolve an is expression.
		/// </summary>
		/// <param name="expression">Expression to resolve.</param>
		/// <seealso cref="Synetors.Reports.Expressions.IsExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(IsExpression expression)
		{
			ResolveBinary(EvaluatorHelper.IsMethod, false);
		} 

		#endregion VisitLeave(IsExpression expression)

		#endregion VisitLeave  

		#endregion Operators

		#region Identifiers

		#region VisitEnter(MemberAccessExpression expression)

		/// <seealso cref="Synetors.Reports.Expressions.MemberAccessExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitEnter(MemberAccessExpression expression)
		{
			_accessingMemberStack.Push(_accessingMember);
			_accessingMember = true;
		} 

		#endregion VisitEnter(MemberAccessExpression expression)

		#region VisitLeave(MemberAccessExpression expression)

		/// <seealso cref="Synetors.Reports.Expressions.MemberAccessExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(MemberAccessExpression expression)
		{
			_accessingMember = _accessingMemberStack.Count > 0 ? _accessingMemberStack.Pop() : false;
		} 

		#endregion VisitLeave(MemberAccessExpression expression)

		#region VisitLeave(IdentifierLiteral expression)

		/// <seealso cref="Synetors.Reports.Expressions.IdentifierLiteral"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(IdentifierLiteral expression)
		{
			// Identifiers that are neither member accesses nor type names push nothing. Their
			// parent node must not expect a lambda from them.
			if (_accessingMember && expression != null)
			{
				// The member's owner is on top of the stack. It is replaced by an accessor call
				// taking the owner and the member name.
				ResolveMember(expression.Value);
			}
			else if (expression != null && ReflectionTypeHelper.Instance.ParseType(expression.Value) != null)
			{
				ResolveType(expression.Value);
			}
		} 

		#endregion VisitLeave(IdentifierLiteral expression)

		#endregion Identifiers

		#region FunctionCallExpression

		#region VisitEnter(FunctionCallExpression expression)

		/// <seealso cref="Synetors.Reports.Expressions.FunctionCallExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitEnter(FunctionCallExpression expression)
		{
			// Aggregate arguments are built over a new object parameter that stands for each item
			// in the scope. Every lambda built until the matching VisitLeave therefore has that
			// parameter, which lets ResolveAggregate compile the argument as Func<object, object>.
			if (expression != null && expression.IsAggregate)
			{
				_parameterStack.Push(LinqExpression.Parameter(typeof(object), "currentItem"));
				if (expression.Scope != null)
				{
					_context.SetAggregateScope(expression.Scope);
				}
			}
		} 

		#endregion VisitEnter(FunctionCallExpression expression)

		#region VisitLeave(FunctionCallExpression expression)

		/// <seealso cref="Synetors.Reports.Expressions.FunctionCallExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(FunctionCallExpression expression)
		{
			// Unwinding must mirror VisitEnter. The context lambda, which exists only when a scope
			// was given, is dropped first. Then the item parameter is popped, so ResolveAggregate
			// sees the enclosing parameter and builds the aggregate call over it.
			if (expression != null && expression.IsAggregate)
			{
				if (expression.Scope != null)
				{
					_lambdaStack.Pop(); // lambda expression with the Context expression. 
				}

				_parameterStack.Pop(); // parameter from VisitEnter(...)

				ResolveAggregate(expression);

				// The scope is unset only after ResolveAggregate, so the aggregate is built while
				// its scope is still active.
				if (expression.Scope != null)
				{
					_context.UnsetAggregateScope();
				}
			}
			else
			{
				ResolveCall(expression);
			}
		} 

		#endregion VisitLeave(FunctionCallExpression expression) 

		#endregion FunctionCallExpression

		#region ContextExpression

		#region VisitLeave(ContextExpression expression)

		/// <seealso cref="Synetors.Reports.Expressions.ContextExpression"/>
		/// <seealso cref="Synetors.Reports.Expressions.ExpressionVisitor"/>
		public override void VisitLeave(ContextExpression expression)
		{
			// Every node must push exactly one lambda over the current top parameter. This
			// default, the identity over that parameter, is used when no expression is given.
			LambdaExpression lambda = LinqExpression.Lambda(_parameterStack.Peek(), _parameterStack.Peek());
			if (expression != null)
			{
				ContextScope scope = expression.Scope;
				if (scope == ContextScope.Fields)
				{
					// 'Fields' == items from data source itself...
					lambda = LinqExpression.Lambda(_parameterStack.Peek(), _parameterStack.Peek());
				}
				else
				{
					// Items for scopes other than Fields are fetched now and captured as a
					// constant. A compiled, cached evaluator keeps the items that were current
					// when it was built.
					lambda = LinqExpression.Lambda(LinqExpression.Constant(_context.GetScopeItems(expression.Scope)), _parameterStack.Peek());
				}
			}
			_lambdaStack.Push(lambda);
		} 

		#endregion VisitLeave(ContextExpression expression) 

		#endregion ContextExpression

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needed so that the whole application doesn't crash if anything goes wrong while evaluating")]
		internal EvaluationResult Evaluate(Expression expression)
		{
			// Formulas that need post-processing are not built outside that step. A placeholder
			// text is returned with no errors.
			if (expression.RequiresPostProcessing && !_context.IsInPostProcessingStep)
			{
				return new EvaluationResult
				{
					Value = SR.ExpressionsPostProcessingRequired,
					Errors = Enumerable.Empty<ExpressionError>(),
				};
			}
			Func<IReportDataSourceAccessor, object> efunct;
			object value;
		  
			// A cached value skips building and running. A cached evaluator skips only building,
			// so it is still run against the current data source accessor.
			if (!_context.TryGetCachedValue(expression, out value))
			{
				if (!_context.TryGetCachedEvaluator(expression, out efunct))
				{
					try
					{
						// The root parameter is the data source accessor, matching the
						// Func<IReportDataSourceAccessor, object> this method compiles and caches.
						_parameterStack.Push(LinqExpression.Parameter(typeof(IReportDataSourceAccessor), "accesor"));
						expression.Accept(this);
						// A well-formed tree reduces to exactly one lambda. Any other count means
						// a node pushed or popped the wrong number of lambdas.
						if (_lambdaStack.Count != 1)
						{
							value = SR.ExpressionsErrorResult;
							_errorManager.Errors.Add(new ExpressionError(SR.UnexpectedEndStackErrorMsg));
						}
					}
					catch (Exception e)
					{
						value = SR.ExpressionsErrorResult;
						_errorManager.Errors.Add(new ExpressionError(e.Message, e));
					}
					// Errors are counted on the shared error manager, so any error already
					// recorded there, even one from earlier, also prevents compiling and caching.
					if (_errorManager.Errors.Count == 0)
					{
						LambdaExpression final = _lambdaStack.Pop();
						// The cast yields null if the compiled delegate's signature differs, for
						// example when the root parameter is not the accessor. That case is
						// reported as a build error and nothing is cached.
						efunct = final.Compile() as Func<IReportDataSourceAccessor, object>;
						if (efunct != null)
						{
							_context.AddCachedEvaluator(expression, efunct);
						}
						else
						{
							value = SR.ExpressionsErrorResult;
							_errorManager.Errors.Add(new ExpressionError(SR.ExpressionEvaluatorBuildErrorMsg));
						}
					}
				}
				// The function runs only when no errors are recorded. Failures thrown while it
				// runs are recorded instead of propagating, and the value becomes the error result
				// text.
				if (_errorManager.Errors.Count == 0 && efunct != null)
				{
					try
					{
						value = CheckValue(efunct(_context.DataSourceAccessor));
					}
					catch (Exception e)
					{
						value = SR.ExpressionsErrorResult;
						_errorManager.Errors.Add(new ExpressionError(e.Message, e));
					}
				} 
			}

			return new EvaluationResult
			{
				Value = value,
				Errors = _errorManager.Errors,
			};
		}

		internal LambdaExpression BuildLambda(Expression expression, Type parameterType, Type groupingType, bool isOverGrouping)
		{
			// Over a grouping, the lambda's parameter is the grouping type rather than the item
			// type.
			_parameterStack.Push(LinqExpression.Parameter(isOverGrouping ? groupingType : parameterType, "item"));
			expression.Accept(this);
			if (_lambdaStack.Count != 1)
			{
				_errorManager.Errors.Add(new ExpressionError(SR.UnexpectedEndStackErrorMsg));
			}
			// The lambda is popped even when the stack count is wrong. The error is only recorded.
			return _lambdaStack.Pop();
		}

		internal object EndEvaluate(FunctionCallExpression expression)
		{
			return Evaluate(expression);
		}

		protected static object CheckValue(object value)
		{
			if (value != null)
			{
				if (ReflectionTypeHelper.IsOfType<string>(value.GetType()))
				{
					value = GetCleanString((string)value);
				}
				else if (ReflectionTypeHelper.IsOfType<char>(value.GetType()) && IsControlCharacter((char)value))
				{
					value = string.Empty;
				}
			}

			return value;
		}

		#region Auxiliary

		protected static string GetCleanString(string value)
		{
			// Capacity equals the input length, since cleaning can only shorten the string.
			StringBuilder stringBuilder = new StringBuilder(value.Length);
			foreach (char ch in value)
			{
				if (!IsControlCharacter(ch))
				{
					stringBuilder.Append(ch);
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Characters below space count as control characters except newline, carriage return and
		/// tab. Those three are kept so line breaks and tabs survive.
		/// </summary>
		protected static bool IsControlCharacter(char c)
		{
			return c < Space && c != Enter && c != CarriageReturn && c != Tab;
		}

		private void ResolveConstant<T>(Literal<T> expression)
		{
			// Literals are boxed to object so that every lambda body has the same type and helpers
			// can take any operand.
			_lambdaStack.Push(LinqExpression.Lambda(LinqExpression.Convert(LinqExpression.Constant(expression.Value), typeof(object)), _parameterStack.Peek()));
		}

		private void ResolveUnary(System.Reflection.MethodInfo methodInfo)
		{
			LambdaExpression operand = _lambdaStack.Pop();
			// The operand body is boxed to object because the helper methods take object
			// arguments.
			UnaryExpression argumentBody = LinqExpression.Convert(operand.Body, typeof(object));
			LambdaExpression lambda = LinqExpression.Lambda(LinqExpression.Convert(LinqExpression.Call(methodInfo, argumentBody), typeof(object)), _parameterStack.Peek());
			_lambdaStack.Push(lambda);
		}

		/// <summary>
		/// The left operand is pushed first, so the right operand is popped first and
		/// the left second. Swapping these pops would reverse operand order for
		/// subtraction, division, comparisons and the like.
		/// </summary>
		private void ResolveBinary(System.Reflection.MethodInfo methodInfo, bool lazy)
		{
			LambdaExpression right = _lambdaStack.Pop();
			LambdaExpression left = _lambdaStack.Pop();
			// In lazy mode both operands are compiled into delegates and passed as constants with
			// the current parameter, so the helper can decide whether to invoke the right-hand
			// delegate at all; the helper is made over that parameter's type (the accessor, or the
			// item or grouping of a lambda from BuildLambda or an aggregate). In eager mode both
			// bodies are inlined and always evaluated before the call.
			if (lazy)
			{
				ConstantExpression leftDelegate = LinqExpression.Constant(left.Compile());
				ConstantExpression rightDelegate = LinqExpression.Constant(right.Compile());
				LambdaExpression lazyLambda = LinqExpression.Lambda(LinqExpression.Convert(LinqExpression.Call(methodInfo.MakeGenericMethod(_parameterStack.Peek().Type), leftDelegate, rightDelegate, _parameterStack.Peek()), typeof(object)), _parameterStack.Peek());
				_lambdaStack.Push(lazyLambda);
			}
			else
			{
				UnaryExpression leftBody = LinqExpression.Convert(left.Body, typeof(object));
				UnaryExpression rightBody = LinqExpression.Convert(right.Body, typeof(object));
				LambdaExpression callLambda = LinqExpression.Lambda(LinqExpression.Convert(LinqExpression.Call(methodInfo, leftBody, rightBody), typeof(object)), _parameterStack.Peek());
				_lambdaStack.Push(callLambda);
			}
		}

		private void ResolveMember(string memberName)
		{
			LinqExpression accesorBody = _lambdaStack.Pop().Body;
			MethodCallExpression ce = LinqExpression.Call(EvaluatorHelper.AccessorMethod, LinqExpression.Convert(accesorBody, typeof(object)), LinqExpression.Constant(memberName));
			_lambdaStack.Push(LinqExpression.Lambda(ce, _parameterStack.Peek()));
		}

		private void ResolveType(string typeName)
		{
			_lambdaStack.Push(LinqExpression.Lambda(LinqExpression.Constant(ReflectionTypeHelper.Instance.ParseType(typeName)), _parameterStack.Peek()));
		}

		private void ResolveCall(FunctionCallExpression expression)
		{
			if (expression != null)
			{
				// Arguments were pushed left to right, so they are popped right to left and then
				// reversed back into source order. ToArray forces the pops to happen here, before
				// the primary expression is popped below. A deferred Select would pop in the wrong
				// order.
				IEnumerable<LinqExpression> arguments = expression.Arguments != null && expression.Arguments.Arguments != null
																			? expression.Arguments.Arguments.Select(x => _lambdaStack.Pop().Body).Reverse().ToArray()
																			: Enumerable.Empty<LinqExpression>();
				if (expression.PrimaryExpression != null)
				{
					// The target of the call sits beneath the arguments on the stack, so it can
					// only be popped after all argument lambdas are gone.
					LinqExpression exp = _lambdaStack.Pop().Body; // pop member access expression
					MethodCallExpression composite = LinqExpression.Call(EvaluatorHelper.CallerMethod, exp, LinqExpression.Constant(expression.FunctionName.Value), LinqExpression.NewArrayInit(typeof(object), arguments));
					_lambdaStack.Push(LinqExpression.Lambda(composite, _parameterStack.Peek()));
				}
				else
				{
					// A function that the context resolves to a method found by TypeInspector (a custom
					// function, or a Math, DateTime or String one) is called as DelegateBuilderVisitor
					// calls it; the others (If, IsNull, Like) go by name to Eval.
					FunctionCall function;
					FunctionHelper.TryGetFunction(expression, _context, out function);
					MethodCallExpression call = function is CustomFunctionCall
						? LinqExpression.Call(LinqExpression.Constant(function), CustomEvaluateMethod, LinqExpression.Constant(null), LinqExpression.NewArrayInit(typeof(object), arguments))
						: LinqExpression.Call(EvaluatorHelper.EvaluatorMethod, LinqExpression.Constant(expression.FunctionName.Value), LinqExpression.NewArrayInit(typeof(object), arguments));
					_lambdaStack.Push(LinqExpression.Lambda(call, _parameterStack.Peek()));
				}
			}
		}

		private void ResolveAggregate(FunctionCallExpression expression)
		{
			// This is the compiled argument lambda over the per-item parameter from VisitEnter. It
			// is embedded as a constant so that the aggregator can apply it to each item.
			Func<object, object> lex = _lambdaStack.Pop().Compile() as Func<object, object>;
			// The enclosing parameter is the data source accessor only at the top level of
			// Evaluate. Inside BuildLambda or a nested aggregate it is an item or grouping, so the
			// other aggregator overload is used.
			MethodCallExpression aggregatorExpression = LinqExpression.Call((_parameterStack.Peek().Type == typeof(IReportDataSourceAccessor)) ? EvaluatorHelper.AggregatorMethod : EvaluatorHelper.Aggregator2Method, _parameterStack.Peek(), LinqExpression.Constant(expression), LinqExpression.Constant(lex));
			_lambdaStack.Push(LinqExpression.Lambda(aggregatorExpression, _parameterStack.Peek()));
		}

		#endregion Auxiliary

		#endregion Methods
	}
}
