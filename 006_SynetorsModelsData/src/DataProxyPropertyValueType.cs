namespace Synetors.Models.Data
{
    using System;
    using System.Reflection;

    /// <summary>
    /// A property of a proxy type that reads and writes a CLR property of a value-type target.
    /// </summary>
    /// <typeparam name="TTargetType">The CLR value type being proxied.</typeparam>
    /// <typeparam name="TValue">The CLR type of the property.</typeparam>
    /// <remarks><para>The proxy holds its own copy of the target, so a write changes that copy in place through
    /// <see cref="IDataObjectProxyTargetModifier{T, TValue}"/>.</para></remarks>
    public class DataProxyPropertyValueType<TTargetType, TValue> : DataProxyProperty<TTargetType>, IDataProxyMemberProperty, IDataObjectProxyTargetModifier<TTargetType, TValue>
    {
        #region Fields

        private MethodInfo _getMethod;
        private MethodInfo _setMethod;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProxyPropertyValueType{TTargetType, TValue}"/> class.
        /// </summary>
        public DataProxyPropertyValueType()
        {
        }

        #endregion Constructors

        #region Methods

        void IDataProxyMemberProperty.Initialize(DataType ownerDataType, PropertyInfo property, DataType type)
        {
            this._getMethod = property.GetGetMethod();
            this._setMethod = property.GetSetMethod();
            this.Initialize(ownerDataType, property.Name, type, default(TValue), DataProxyPropertyHelper.GetFlags(property, type));
        }

        internal override object GetProxyValue(DataObjectProxy<TTargetType> obj)
        {
            return this.GetProxyFromValue(obj, this._getMethod.Invoke(obj.Target, null));
        }

        internal override void SetProxyValue(DataObjectProxy<TTargetType> obj, object value)
        {
            if (this._setMethod == null)
                DataProxyPropertyHelper.ThrowCannotSet(this);

            object targetValue = DataProxyPropertyHelper.ToTargetValue<TValue>(this.GetValueFromProxy(obj, DataProxyPropertyHelper.CheckProxyValue(this, value)));
            obj.ModifyTarget<TValue>(this, (TValue)targetValue);
        }

        void IDataObjectProxyTargetModifier<TTargetType, TValue>.ModifyProxyTarget(ref TTargetType proxyTarget, TValue value)
        {
            // The setter runs on a boxed copy, which is then copied back into the proxy's field.
            object boxedTarget = proxyTarget;
            this._setMethod.Invoke(boxedTarget, new object[] { value });
            proxyTarget = (TTargetType)boxedTarget;
        }

        #endregion Methods
    }
}
