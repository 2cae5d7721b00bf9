using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Common part of the definitions that copy a source value, converted, to the target: the
    /// source getter, the target setter, the converter and the value bindings.
    /// </summary>
    internal abstract class ValueBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue> : DataBindingDefinition
    {
        #region Fields

        private readonly Func<TSource, DataEvaluation, TSourceValue> _getSourceValue;
        private readonly Action<TTarget, DataEvaluation, TTargetValue> _setTargetValue;
        private readonly DataConverter<TSourceValue, TTargetValue> _converter;
        private readonly DataBindingDefinition[] _valueBindings;

        #endregion

        #region Constructors

        protected ValueBindingDefinition(
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
        {
            _getSourceValue = getSourceValue;
            _setTargetValue = setTargetValue;
            // Without a converter the values are assignable and are only cast.
            _converter = converter != null ? DataConverterCatalog.GetConcreteConverter<TSourceValue, TTargetValue>(converter) : null;
            _valueBindings = valueBindings;
        }

        #endregion

        #region Properties

        protected DataConverter<TSourceValue, TTargetValue> Converter { get { return _converter; } }

        protected DataBindingDefinition[] ValueBindings { get { return _valueBindings; } }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the source value; false when the evaluation is invalid (a null on the way included).
        /// </summary>
        protected bool TryGetSourceValue(DataBindingRelation relation, DataEvaluation evaluation, out TSourceValue value)
        {
            try
            {
                value = _getSourceValue((TSource)relation.Source, evaluation);
            }
            catch (NullReferenceException)
            {
                evaluation.MarkInvalid();
                value = default(TSourceValue);
            }

            return evaluation.IsValid;
        }

        protected TTargetValue Convert(TSourceValue value, DataEvaluation evaluation)
        {
            if (_converter == null)
                return (TTargetValue)(object)value;

            return _converter.Convert(value, evaluation);
        }

        protected TSourceValue ConvertBack(TTargetValue value, DataEvaluation evaluation)
        {
            if (_converter == null)
                return (TSourceValue)(object)value;

            return _converter.ConvertBack(value, evaluation);
        }

        /// <summary>
        /// Converts the source value and stores it in the target.
        /// </summary>
        /// <returns>False when the evaluation turned invalid, in which case the target is left as is.</returns>
        protected bool TrySetTargetValue(DataBindingRelation relation, DataEvaluation evaluation, TSourceValue value, out TTargetValue result)
        {
            try
            {
                result = Convert(value, evaluation);

                if (evaluation.IsValid)
                    _setTargetValue((TTarget)relation.Target, evaluation, result);
            }
            catch (NullReferenceException)
            {
                evaluation.MarkInvalid();
                result = default(TTargetValue);
            }

            return evaluation.IsValid;
        }

        /// <summary>
        /// Binds the source value to the value stored in the target with the value bindings, then
        /// tells the converter.
        /// </summary>
        protected void ApplyValueBindings(DataEvaluation evaluation, TSourceValue value, TTargetValue result)
        {
            BindValues(evaluation, value, result);

            if (_converter != null)
                _converter.NotifyConvertBindingApplied(value, result, evaluation);
        }

        /// <summary>
        /// Binds the source value to the target value with the value bindings, if any. Needs an
        /// evaluation prepared with a binding when there are value bindings.
        /// </summary>
        protected void BindValues(DataEvaluation evaluation, TSourceValue value, TTargetValue result)
        {
            if (_valueBindings != null && value != null && result != null)
            {
                // An object made by the converter gets its group of value bindings.
                bool created = _converter != null && !ReferenceEquals(value, result);

                if (created)
                    evaluation.NotifyBindingGroupCreatedObject(value, result);

                evaluation.Bind(value, result, _valueBindings);

                if (created)
                    evaluation.NotifyBindingGroupAppliedObject(value, result);
            }
        }

        /// <summary>
        /// Reads the source value and brings the target up to date with it.
        /// </summary>
        protected void ApplySourceToTarget(DataBindingRelation relation, DataEvaluation evaluation)
        {
            TSourceValue value;
            TTargetValue result;

            if (TryGetSourceValue(relation, evaluation, out value) && TrySetTargetValue(relation, evaluation, value, out result))
                ApplyValueBindings(evaluation, value, result);
        }

        #endregion
    }
}
