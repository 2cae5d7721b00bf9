using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Keeps the target value equal to the converted source value; the value bindings bind the
    /// source value to the value stored in the target.
    /// </summary>
    internal class SourceToTargetBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue> : ValueBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue>
    {
        #region Constructors

        public SourceToTargetBindingDefinition(
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
            : base(getSourceValue, setTargetValue, converter, valueBindings)
        {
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
            // The value bindings of the previous value were unbound with the old dependencies;
            // the new ones join the dependencies returned here.
            var evaluation = BindingEvaluation.BeginEvaluation(binding);
            ApplySourceToTarget(binding.Relation, evaluation);
            return BindingEvaluation.EndEvaluation(evaluation);
        }

        #endregion
    }
}
