namespace Synetors.Models.Data
{
    /// <summary>
    /// Defines the interface for accessing a property dynamically.
    /// </summary>
    /// <typeparam name="TTargetType">The type of the target object being proxied.</typeparam>
    public abstract class DataProxyProperty<TTargetType> : DataProperty
    {
        #region GetProxyFromValue
        /// <summary>
        /// If a value is a data object, wrap it in a proxy if the property is a proxied object. This method allows the value to be
        /// stored in the proxy with the wrapped data object that is returned here.
        /// </summary>
        /// <param name="proxy">The proxy that owns the property of the value there.</param>
        /// <param name="value">The value.</param>
        /// <returns>An unwrapped value or a wrapped one.</returns>
        protected object GetProxyFromValue(IDataProxy proxy, object value)
        {
            // Only non-enum proxy types are wrapped; every other value passes through unchanged.
            if (value == null || !this.Type.IsProxy || this.Type.IsEnumType)
                return value;

            // The as-cast gives null when Type is not a DataProxyType. A boxed value type is never an
            // IDataProxy<object>, so its proxy comes from the type's own factory.
            DataProxyType proxyType = this.Type as DataProxyType;
            IDataProxy valueProxy = proxyType != null && proxyType.IsProxyValueType ? proxyType.CreateProxy(value) : DataProxyMapper.GetProxy<object>(value, proxyType);
            // The parent proxy is registered only when RegisterParentProxy returns true, so a
            // repeated get does not register the same link twice.
            if (valueProxy.RegisterParentProxy(proxy, this))
                proxy.RegisterGetProxyFromProperty(valueProxy, this);

            return valueProxy;
        }
        #endregion //GetProxyFromValue

        #region GetValueFromProxy
        /// <summary>
        /// If a value is stored as a proxy, return the wrapped proxy data object. This allows the value to be retrieved from the proxy.
        /// </summary>
        /// <param name="proxy">The proxy that owns the property of the value there.</param>
        /// <param name="value">The proxy if the value is a proxy, otherwise, the value.</param>
        /// <returns>An unwrapped value from a proxy.</returns>
        protected object GetValueFromProxy(IDataProxy proxy, object value)
        {
            if (value == null || !this.Type.IsProxy || this.Type.IsEnumType)
                return value;

            // The cast requires a value stored for a proxy type to be an IDataProxy; any other
            // value throws InvalidCastException.
            IDataProxy valueProxy = (IDataProxy)value;
            if (valueProxy.RegisterParentProxy(proxy, this))
                proxy.RegisterGetProxyFromProperty(valueProxy, this);

            return valueProxy.TargetObject;
        }
        #endregion //GetValueFromProxy

        #region Abstract Methods
        internal abstract object GetProxyValue(DataObjectProxy<TTargetType> obj);
        internal abstract void SetProxyValue(DataObjectProxy<TTargetType> obj, object value);
        #endregion //Abstract Methods
    }
}
