using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Synetors.Reports.Expressions.Visitors;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A class used for evaluating expressions given an evaluation context.
    /// </summary>
    /// <unmanaged>public interface IExpressionEvaluator</unmanaged>
    internal class ExpressionEvaluator : IExpressionEvaluator
    {
        private readonly IEvaluationContext _context;

        public ExpressionEvaluator(IEvaluationContext evaluationContext)
        {
            this._context = evaluationContext;
        }

        public EvaluationResult Evaluate(Expression expression)
        {
            var visitor = new EvaluatorVisitor(this._context, new ErrorManager());

            return visitor.Evaluate(expression);
        }

        public bool IsPrecalculated(Expression expression)
        {
            EvaluationResult result;
            // Throws if no DataSourceAccessor is set. An active source of null also throws in the
            // dictionary lookup.
            return this._context.ExpressionCache.TryGetValue(this._context.ActiveDataSource, 
                this._context.DataSourceAccessor.CurrentGroupPath, expression, out result);
        }

        public LambdaExpression GenerateLinqExpression(Expression expression)
        {
            DataContract.NotNull(expression, "expression");
            return GenerateLinqExpression(expression, typeof(object), typeof(object), false);
        }

        public LambdaExpression GenerateLinqExpression(Expression expression, Type parameterType, Type groupingType, bool isOverGrouping)
        {
            DataContract.NotNull(expression, "expression");

            var visitor = new EvaluatorVisitor(this._context, new ErrorManager());

            return visitor.BuildLambda(expression, parameterType, groupingType, isOverGrouping);
        }

        public Action<IReportDataSourceAccessor> GeneratePrecalculator(Expression expression)
        {
            var visitor = new DelegateBuilderVisitor(this._context);
            return visitor.GetPrecalculator(expression);
        }

        public Func<IReportDataSourceAccessor, object> GenerateEvaluator(Expression expression)
        {
            var visitor = new DelegateBuilderVisitor(this._context);
            return visitor.GetEvaluator(expression);
        }

        public EvaluationResult DoPartialEvaluation(Expression expression)
        {
            // No evaluation takes place. The value is always null with no errors, and the caller
            // is expected to compute it at run time.
            return new EvaluationResult
                       {
                           Value = null,      // the IFC expressions that require runtime evaluation have null as a constant value, 
                                              // and it is up to the generator to know how to tackle this situation
                                              // because generally the value of the expression will be calculated at runtime.
                           Errors = Enumerable.Empty<ExpressionError>()
                       };
        }

        public object EndPartialEvaluation(FunctionCallExpression expression)
        {
            EvaluatorVisitor visitor = new EvaluatorVisitor(this._context, new ErrorManager());
            
            return visitor.Evaluate(expression).Value;
        }

        public IEvaluationContext EvaluationContext
        {
            get
            {
                return this._context;
            }
        }
    }

    /// <summary>
    /// Represents the result of evaluating an expression. 
    /// </summary>
    internal class EvaluationResult
    {
        /// <summary>
        /// Gets or sets the result of the evaluation.
        /// </summary>
        /// <value>The value.</value>
        internal object Value
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the errors that occurred during the evaluation.
        /// </summary>
        /// <value>The errors.</value>
        internal IEnumerable<ExpressionError> Errors
        {
            get;
            set;
        }
    }
}
