using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Takes pooled evaluations for the binding definitions and gives them back.
    /// </summary>
    internal static class BindingEvaluation
    {
        /// <summary>
        /// Starts an evaluation for the binding (null for one that registers nothing).
        /// </summary>
        public static DataEvaluation BeginEvaluation(DataBinding binding)
        {
            var evaluation = DataPool.Get<DataEvaluation>();
            evaluation.Prepare(binding);
            return evaluation;
        }

        /// <summary>
        /// Ends the evaluation and returns the dependencies it registered.
        /// </summary>
        public static IEvaluationDependency[] EndEvaluation(DataEvaluation evaluation)
        {
            var dependencies = evaluation.GetDependencies();
            evaluation.Reset();
            evaluation.ResetItem();
            evaluation.SetSource(null);
            DataPool.Release<DataEvaluation>(evaluation);
            return dependencies;
        }

        /// <summary>
        /// Ends an evaluation whose dependencies are not kept.
        /// </summary>
        public static void ReleaseEvaluation(DataEvaluation evaluation)
        {
            evaluation.Reset();
            evaluation.ResetItem();
            evaluation.SetSource(null);
            DataPool.Release<DataEvaluation>(evaluation);
        }
    }
}
