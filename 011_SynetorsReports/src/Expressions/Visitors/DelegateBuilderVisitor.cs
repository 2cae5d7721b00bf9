using System;
using System.Linq;
using System.Reflection;
using LinqExpression = System.Linq.Expressions.Expression;

namespace Synetors.Reports.Expressions.Visitors
{
    /// <summary>
    /// Compiles an expression into a delegate over the data source accessor. Unlike
    /// <see cref="EvaluatorVisitor.Evaluate"/>, which does so only for the methods found by
    /// TypeInspector, a global function call runs the function that the context resolves for it
    /// (custom functions, If, IsNull, Like and the Math, DateTime and String functions), through
    /// its Evaluate method.
    /// </summary>
    internal class DelegateBuilderVisitor : EvaluatorVisitor
    {
        private static readonly MethodInfo EvaluateMethod = typeof(FunctionCall).GetMethod("Evaluate", new[] { typeof(object[]) });

        private readonly IEvaluationContext _context;

        internal DelegateBuilderVisitor(IEvaluationContext context)
            : base(context, new ErrorManager())
        {
            this._context = context;
        }

        /// <summary>
        /// A delegate that gives the expression's value for the accessor's current record or
        /// group. The aggregates in it are cached in the accessor.
        /// </summary>
        internal Func<IReportDataSourceAccessor, object> GetEvaluator(Expression expression)
        {
            DataContract.NotNull(expression, "expression");
            return (Func<IReportDataSourceAccessor, object>)this.BuildLambda(expression, typeof(IReportDataSourceAccessor), null, false).Compile();
        }

        /// <summary>
        /// A delegate that computes the aggregates of the expression (see
        /// <see cref="AggregateFunctionCollector"/>), so that they are in the accessor's cache
        /// when the expression is evaluated.
        /// </summary>
        internal Action<IReportDataSourceAccessor> GetPrecalculator(Expression expression)
        {
            DataContract.NotNull(expression, "expression");
            var aggregates = new AggregateFunctionCollector().GetAggregateFunctions(expression)
                .Select(aggregate => new DelegateBuilderVisitor(this._context).GetEvaluator(aggregate))
                .ToList();
            return accessor => aggregates.ForEach(aggregate => aggregate(accessor));
        }

        public override void VisitLeave(FunctionCallExpression expression)
        {
            FunctionCall function;
            if (expression == null || expression.IsAggregate || expression.PrimaryExpression != null
                || FunctionHelper.TryGetFunction(expression, this._context, out function) != null)
            {
                base.VisitLeave(expression);
                return;
            }

            // The arguments were pushed left to right; ToArray pops them all before anything else.
            var arguments = LinqExpression.NewArrayInit(typeof(object), (expression.Arguments == null ? Enumerable.Empty<Expression>() : expression.Arguments.Arguments)
                .Select(x => LinqExpression.Convert(this._lambdaStack.Pop().Body, typeof(object))).Reverse().ToArray());
            var custom = function as CustomFunctionCall;
            var call = custom != null
                ? LinqExpression.Call(LinqExpression.Constant(custom), CustomEvaluateMethod, LinqExpression.Constant(null), arguments)
                : LinqExpression.Call(LinqExpression.Constant(function, typeof(FunctionCall)), EvaluateMethod, arguments);
            this._lambdaStack.Push(LinqExpression.Lambda(call, this._parameterStack.Peek()));
        }
    }
}
