/*
 * Adds a write path to an expression property. Reads still use the base evaluation, while SetValue
 * hands the value and the owning object straight to a setter delegate.
 */
using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data
{
    public class DataPropertyReadWriteExpression<TObject, TValue> : DataPropertyExpression<TObject, TValue>
        where TObject : DataObject
    {
        #region Fields

        private Action<TObject, TValue> _setValue;

        #endregion

        #region Constructors

        public DataPropertyReadWriteExpression(
            TObject obj, 
            DataProperty property,
            Func<TObject, DataEvaluation, TValue> getValue,
            Action<TObject, TValue> setValue)
            : base(obj, property, getValue)
        {
            _setValue = setValue;
        }

        #endregion

        #region Methods

        public void SetValue(TValue value)
        {
            // Neither LastValue nor the recorded dependencies change here.
            _setValue(base.Object, value);
        }

        #endregion
    }
}
