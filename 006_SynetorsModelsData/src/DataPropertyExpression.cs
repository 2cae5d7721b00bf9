/*
 * Evaluates an expression over a data object and remembers the dependencies recorded while it ran.
 * Each evaluation first unregisters and releases the previous dependencies. It then runs the
 * expression under a pooled evaluation whose source is this instance, and stores the new
 * dependencies and the result. When a dependency later calls Update, the registrations are dropped
 * and the owning object is told the computed property changed.
 */
using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data
{
    /// <summary>
    /// Represents an instance of property that is a value of an expression.
    /// </summary>
    /// <typeparam name="TObject">Type of the data objects where property is to be used.</typeparam>
    /// <typeparam name="TValue">Value type returned by the evaluation of the expression.</typeparam>
    public class DataPropertyExpression<TObject, TValue> : IEvaluationSource where TObject : DataObject
    {
        #region Fields

        private TObject _obj;
        private DataProperty _property;
        private Func<TObject, DataEvaluation, TValue> _expression;
        private TValue _lastValue;
        /// <summary>
        /// Null before the first evaluation and after Update; otherwise it holds the array captured
        /// by the latest TryEvaluate.
        /// </summary>
        private IEvaluationDependency[] _dependencies;

        #endregion

        #region Constructors

        public DataPropertyExpression(
            TObject obj, 
            DataProperty property,
            Func<TObject, DataEvaluation, TValue> expression)
        {
            _obj = obj;
            _property = property;
            _expression = expression;
            _lastValue = default(TValue);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the property associated with the expression.
        /// </summary>
        public DataProperty Property { get { return _property; } }

        /// <summary>
        /// Returns the last value returned by the expression when evaluated.
        /// </summary>
        public TValue LastValue { get { return _lastValue; } }

        protected TObject Object { get { return _obj; } }

        #endregion

        #region Methods

        public bool TryEvaluate(out TValue value)
        {
            bool success;

            if (_dependencies != null)
            {
                for (int i = 0; i < _dependencies.Length; ++i)
                    _dependencies[i].UnregisterDependencies(this, null);

                DataEvaluation.ReleaseDependencyArray(_dependencies);
                _dependencies = null;
            }

            DataEvaluation evaluator = DataPool.Get<DataEvaluation>();
            evaluator.Prepare(null);
            evaluator.SetSource(this);

            try
            {
                value = _expression(_obj, evaluator);
                success = evaluator.IsValid;
            }
            catch
            {
                // Any exception from the expression counts as a failed evaluation giving
                // default(TValue); dependencies gathered before the throw are still kept below.
                value = default(TValue);
                success = false;
            }

            _dependencies = evaluator.GetDependencies();

            evaluator.Reset();
            evaluator.SetSource(null);
            DataPool.Release<DataEvaluation>(evaluator);

            // LastValue is updated even on failure, so it can hold default(TValue).
            _lastValue = value;
            return success;
        }

        public TValue Evaluate()
        {
            TValue value;

            if (TryEvaluate(out value))
                return value;

            return default(TValue);
        }

        /// <summary>
        /// Runs when a recorded dependency signals a change. It drops the stale registrations and
        /// notifies the owner instead of re-evaluating here.
        /// </summary>
        void IEvaluationSource.Update()
        {
            if (_dependencies != null)
            {
                for (int i = 0; i < _dependencies.Length; ++i)
                    _dependencies[i].UnregisterDependencies(this, null);

                DataEvaluation.ReleaseDependencyArray(_dependencies);
                _dependencies = null;
            }

            _obj.NotifyCalculatedPropertyChanged<TObject,TValue>(this);
        }

        /// <summary>
        /// Failure returns null rather than default(TValue), so a failed int expression yields
        /// null, not 0.
        /// </summary>
        internal object EvaluateObject()
        {
            TValue value;

            if (!TryEvaluate(out value))
                return null;

            return value;
        }

        #endregion
    }
}
