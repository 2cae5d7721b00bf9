using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Keeps the target value equal to the source value, both of one type, with neither
    /// converter nor value bindings.
    /// </summary>
    internal class SourceToTargetSimpleBindingDefinition<TSource, TTarget, TValue> : DataBindingDefinition
    {
        #region Fields

        private readonly Func<TSource, DataEvaluation, TValue> _getSourceValue;
        private readonly Action<TTarget, DataEvaluation, TValue> _setTargetValue;

        #endregion

        #region Constructors

        public SourceToTargetSimpleBindingDefinition(
            Func<TSource, DataEvaluation, TValue> getSourceValue,
            Action<TTarget, DataEvaluation, TValue> setTargetValue)
        {
            _getSourceValue = getSourceValue;
            _setTargetValue = setTargetValue;
        }

        #endregion

        #region Properties

        public override DataBindingMode Mode { get { return DataBindingMode.SourceToTarget; } }

        #endregion

        #region Methods

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            return new DataBinding(relation, this);
        }

        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            // What the getter reads is registered with the binding, so a change of it calls this
            // again.
            var evaluation = BindingEvaluation.BeginEvaluation(binding);

            try
            {
                var value = _getSourceValue((TSource)binding.Relation.Source, evaluation);

                // A failed read leaves the target unchanged.
                if (evaluation.IsValid)
                    _setTargetValue((TTarget)binding.Relation.Target, evaluation, value);
            }
            catch (NullReferenceException)
            {
                evaluation.MarkInvalid();
            }

            return BindingEvaluation.EndEvaluation(evaluation);
        }

        #endregion
    }
}
