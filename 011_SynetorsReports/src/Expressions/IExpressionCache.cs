using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Evaluation results kept per data source and group path (see <see cref="ExpressionCache"/>).
    /// </summary>
    internal interface IExpressionCache
    {
        bool TryGetValue(DataSource targetDataSource, IEnumerable<object> groupPath, Expression expression, out EvaluationResult value);

        void AddValue(DataSource targetDataSource, IEnumerable<object> groupPath, Expression expression, EvaluationResult value);

        void Clear();
    }
}
