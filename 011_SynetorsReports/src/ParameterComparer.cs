/*
 * Sorts report parameters by handing each pair to Parameter.ComputeParametersPrecedence, using the
 * data sources and evaluation context captured at construction. The result is mapped to -1, 1 or
 * 0, so a parameter whose valid-values data source uses another parameter sorts after it, and
 * otherwise names decide the order.
 */
using System.Collections.Generic;
using Synetors.Reports.Expressions;

namespace Synetors.Reports
{
    internal class ParameterComparer : IComparer<Parameter>
    {
        public ParameterComparer(IEnumerable<DataSource> reportDataSources,
                                 IEvaluationContext evaluationContext)
        {
            _reportDataSources = reportDataSources;
            _evaluationContext = evaluationContext;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0", Justification = "No need of doing that. ")]
        public int Compare(Parameter x, Parameter y)
        {
            ParameterPrecedence parameterPrecedence = x.ComputeParametersPrecedence(y, _reportDataSources, _evaluationContext);
            switch (parameterPrecedence)
            {
                case ParameterPrecedence.Before:
                    return -1;
                case ParameterPrecedence.After:
                    return 1;
                case ParameterPrecedence.Same:
                // Any value other than Before or After counts as equal, which includes two
                // parameters with the same name.
                default:
                    return 0;
            }
        }

        private readonly IEnumerable<DataSource> _reportDataSources;
        private readonly IEvaluationContext _evaluationContext;
    }
}
