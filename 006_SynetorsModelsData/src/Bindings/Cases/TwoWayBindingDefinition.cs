using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Keeps the target value equal to the converted source value, and the source value equal to
    /// the target value converted back when the target changes.
    /// </summary>
    internal class TwoWayBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue> : ValueBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue>
    {
        #region Fields

        private readonly Func<TTarget, DataEvaluation, TTargetValue> _getTargetValue;
        private readonly Action<TSource, DataEvaluation, TSourceValue> _setSourceValue;

        #endregion

        #region Constructors

        public TwoWayBindingDefinition(
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Func<TTarget, DataEvaluation, TTargetValue> getTargetValue,
            Action<TSource, DataEvaluation, TSourceValue> setSourceValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
            : base(getSourceValue, setTargetValue, converter, valueBindings)
        {
            _getTargetValue = getTargetValue;
            _setSourceValue = setSourceValue;
        }

        #endregion

        #region Properties

        public override DataBindingMode Mode { get { return DataBindingMode.TwoWay; } }

        #endregion

        #region Methods

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            return new TwoWayBinding(relation, this);
        }

        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            var evaluation = BindingEvaluation.BeginEvaluation(binding);

            // The target is written before it is watched, so the write does not come back as a
            // change of the target.
            ApplySourceToTarget(binding.Relation, evaluation);

            TTargetValue targetValue;
            TryGetTargetValue(binding, evaluation, out targetValue);

            return BindingEvaluation.EndEvaluation(evaluation);
        }

        internal override IEvaluationDependency[] UpdateSource(DataBinding binding)
        {
            var evaluation = BindingEvaluation.BeginEvaluation(binding);
            TTargetValue targetValue;

            bool read = TryGetTargetValue(binding, evaluation, out targetValue);

            if (read)
            {
                try
                {
                    var value = ConvertBack(targetValue, evaluation);

                    if (evaluation.IsValid)
                    {
                        _setSourceValue((TSource)binding.Relation.Source, evaluation, value);

                        if (Converter != null)
                            Converter.NotifyConvertBackBindingApplied(targetValue, value, evaluation);
                    }
                }
                catch (NullReferenceException)
                {
                    evaluation.MarkInvalid();
                }
            }

            // The old dependencies are gone: the source is watched again (after the write, so it
            // does not come back here) and its value bound again to the target value.
            evaluation.Prepare(binding);
            TSourceValue sourceValue;

            if (TryGetSourceValue(binding.Relation, evaluation, out sourceValue) && read)
                BindValues(evaluation, sourceValue, targetValue);

            return BindingEvaluation.EndEvaluation(evaluation);
        }

        /// <summary>
        /// Reads the target value, registering what it reads so that a change updates the source.
        /// </summary>
        private bool TryGetTargetValue(DataBinding binding, DataEvaluation evaluation, out TTargetValue value)
        {
            // A fresh validity: the source side may have failed while the target can be read.
            evaluation.Prepare(binding);
            evaluation.SetSource(binding.GetUpdateSource());

            try
            {
                value = _getTargetValue((TTarget)binding.Relation.Target, evaluation);
            }
            catch (NullReferenceException)
            {
                evaluation.MarkInvalid();
                value = default(TTargetValue);
            }
            finally
            {
                evaluation.SetSource(null);
            }

            return evaluation.IsValid;
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Two-way binding: its target side is registered with a second evaluation source that
        /// updates the source.
        /// </summary>
        private class TwoWayBinding : DataBinding
        {
            private readonly UpdateSourceHandler _updateSource;

            public TwoWayBinding(DataBindingRelation relation, DataBindingDefinition definition)
                : base(relation, definition)
            {
                _updateSource = new UpdateSourceHandler(this);
            }

            internal override IEvaluationSource GetUpdateSource()
            {
                return _updateSource;
            }

            internal override void UnregisterDependencies()
            {
                var dependencies = Dependencies;

                if (dependencies != null)
                {
                    // Removes the registrations of both sides.
                    for (int i = 0; i < dependencies.Length; i++)
                        dependencies[i].UnregisterDependencies(this, _updateSource);
                }
            }
        }

        private class UpdateSourceHandler : IEvaluationSource
        {
            private readonly DataBinding _binding;

            public UpdateSourceHandler(DataBinding binding)
            {
                _binding = binding;
            }

            void IEvaluationSource.Update()
            {
                _binding.UpdateSource();
            }
        }

        #endregion
    }
}
