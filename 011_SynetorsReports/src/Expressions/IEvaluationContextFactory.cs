/*
 * Builds parse contexts either from parse data or from a whole report, and evaluation contexts
 * from evaluation data; each method takes a flag that turns type checking on.
 */
namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Builds parse and evaluation contexts (see <see cref="EvaluationContextFactory"/>).
    /// </summary>
    internal interface IEvaluationContextFactory
    {
        IEvaluationContext GetParseContext(DataParseContext parseContext, ITypeFactory typeFactory, bool enableTypeChecking);

        IEvaluationContext GetParseContext(Report report, ITypeFactory typeFactory, bool enableTypeChecking);

        IEvaluationContext GetEvaluationContext(DataEvaluationContext context, bool enableTypeChecking);
    }
}
