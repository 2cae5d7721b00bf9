/*
 * Declares two ways to get a value from an expression tree: evaluate it now against
 * EvaluationContext, or compile it to a LINQ lambda or to a delegate that reads values through an
 * IReportDataSourceAccessor when run.
 */
using System;
using System.Linq.Expressions;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Evaluates expression trees, or turns them into LINQ expressions and delegates (see
    /// <see cref="ExpressionEvaluator"/>).
    /// </summary>
    internal interface IExpressionEvaluator
    {
        IEvaluationContext EvaluationContext { get; }

        EvaluationResult Evaluate(Expression expression);

        bool IsPrecalculated(Expression expression);

        LambdaExpression GenerateLinqExpression(Expression expression);

        LambdaExpression GenerateLinqExpression(Expression expression, Type parameterType, Type groupingType, bool isOverGrouping);

        Action<IReportDataSourceAccessor> GeneratePrecalculator(Expression expression);

        /// <summary>
        /// The delegate takes the accessor when it is called, the same shape as the evaluators that
        /// IEvaluationContext caches.
        /// </summary>
        Func<IReportDataSourceAccessor, object> GenerateEvaluator(Expression expression);

        EvaluationResult DoPartialEvaluation(Expression expression);

        object EndPartialEvaluation(FunctionCallExpression expression);
    }
}
