/*
 * Copies a value once from source to target when the binding is created. The source is read
 * through a delegate under a pooled evaluation, and the target is written only if that evaluation
 * stays valid. Nothing is kept afterward, so CreateBinding returns null.
 */
using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    internal class OneTimeSimpleBindingDefinition<TSource, TTarget, TValue> : DataBindingDefinition
    {
        #region Fields

        private Func<TSource, DataEvaluation, TValue> _getSourceValue;
        private Action<TTarget, DataEvaluation, TValue> _setTargetValue;

        #endregion

        #region Constructors

        public OneTimeSimpleBindingDefinition(
            Func<TSource, DataEvaluation, TValue> getSourceValue,
            Action<TTarget, DataEvaluation, TValue> setTargetValue)
        {
            _getSourceValue = getSourceValue;
            _setTargetValue = setTargetValue;
        }

        #endregion

        #region Properties

        public override DataBindingMode Mode { get { return DataBindingMode.OneTime; } }

        #endregion

        #region Methods

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            // Taken from a shared pool and prepared before use, then reset and returned once the
            // copy finishes.
            var evaluation = DataPool.Get<DataEvaluation>();
            evaluation.Prepare(null);
            
            var source = (TSource)relation.Source;

            try
            {
                var value = _getSourceValue(source, evaluation);

                // An invalid read leaves the target untouched, and in that case the target is not
                // even cast.
                if (evaluation.IsValid)
                {
                    var target = (TTarget)relation.Target;
                    _setTargetValue(target, evaluation, value);
                }
            }
            catch (NullReferenceException)
            {
                // A null along the source path counts as an invalid read rather than an error;
                // other exception types propagate.
                evaluation.MarkInvalid();
            }

            evaluation.Reset();
            DataPool.Release<DataEvaluation>(evaluation);

            return null;
        }

        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
