using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Copies the source value, converted, to the target once, when bound.
    /// </summary>
    internal class OneTimeBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue> : ValueBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue>
    {
        #region Constructors

        public OneTimeBindingDefinition(
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
            : base(getSourceValue, setTargetValue, converter, valueBindings)
        {
        }

        #endregion

        #region Properties

        public override DataBindingMode Mode { get { return DataBindingMode.OneTime; } }

        #endregion

        #region Methods

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            if (ValueBindings != null)
            {
                // The binding lives only to own the value bindings; the copy is made by
                // UpdateTarget when the context applies it.
                return new DataBinding(relation, this);
            }

            // Without a binding the evaluation tracks nothing, so the target is never updated
            // again.
            var evaluation = BindingEvaluation.BeginEvaluation(null);
            ApplySourceToTarget(relation, evaluation);
            BindingEvaluation.ReleaseEvaluation(evaluation);
            return null;
        }

        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            TSourceValue value;
            TTargetValue result = default(TTargetValue);

            // The value is read and stored outside the binding so no change of the source comes
            // back to it; only the value bindings are registered with the binding.
            var reading = BindingEvaluation.BeginEvaluation(null);
            bool applied = TryGetSourceValue(binding.Relation, reading, out value) && TrySetTargetValue(binding.Relation, reading, value, out result);
            BindingEvaluation.ReleaseEvaluation(reading);

            var evaluation = BindingEvaluation.BeginEvaluation(binding);

            if (applied)
                ApplyValueBindings(evaluation, value, result);

            return BindingEvaluation.EndEvaluation(evaluation);
        }

        #endregion
    }
}
