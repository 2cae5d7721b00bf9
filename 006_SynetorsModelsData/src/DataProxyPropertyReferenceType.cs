namespace Synetors.Models.Data
{
    using System;
    using System.Reflection;

    /// <summary>
    /// A property of a proxy type that reads and writes a CLR property of a reference-type target.
    /// </summary>
    /// <typeparam name="TTargetType">The CLR type of the object being proxied.</typeparam>
    /// <typeparam name="TValue">The CLR type of the property.</typeparam>
    /// <remarks><para>Instances are created by <see cref="DataProxyType"/> through their parameterless constructor and then
    /// initialized with the <see cref="PropertyInfo"/> they stand for.</para></remarks>
    public class DataProxyPropertyReferenceType<TTargetType, TValue> : DataProxyProperty<TTargetType>, IDataProxyMemberProperty, IDataProxyReferenceProperty<TTargetType>
    {
        #region Fields

        private MethodInfo _getMethod;
        private MethodInfo _setMethod;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProxyPropertyReferenceType{TTargetType, TValue}"/> class.
        /// </summary>
        public DataProxyPropertyReferenceType()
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
            return this.GetProxyValue((IDataProxy<TTargetType>)obj);
        }

        internal override void SetProxyValue(DataObjectProxy<TTargetType> obj, object value)
        {
            this.SetProxyValue((IDataProxy<TTargetType>)obj, value);
        }

        /// <summary>
        /// Reads the property from the target of <paramref name="obj"/>; values of proxied types are returned wrapped.
        /// </summary>
        public object GetProxyValue(IDataProxy<TTargetType> obj)
        {
            return this.GetProxyFromValue(obj, this._getMethod.Invoke(obj.Target, null));
        }

        /// <summary>
        /// Writes the property on the target of <paramref name="obj"/>; values of proxied types must be proxies.
        /// </summary>
        public void SetProxyValue(IDataProxy<TTargetType> obj, object value)
        {
            if (this._setMethod == null)
                DataProxyPropertyHelper.ThrowCannotSet(this);

            this._setMethod.Invoke(obj.Target, new object[] { DataProxyPropertyHelper.ToTargetValue<TValue>(this.GetValueFromProxy(obj, DataProxyPropertyHelper.CheckProxyValue(this, value))) });
        }

        #endregion Methods
    }

    /// <summary>
    /// Helpers shared by the member properties of proxy types.
    /// </summary>
    internal static class DataProxyPropertyHelper
    {
        /// <summary>
        /// A property that cannot be both read and written is calculated, so it is neither persisted nor cloned.
        /// Collections only need a getter, because their items are changed in place. Indexers are never persisted.
        /// </summary>
        public static DataPropertyFlags GetFlags(PropertyInfo property, DataType type)
        {
            if (property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null)
                return DataPropertyFlags.Calculated;

            if (property.GetSetMethod() == null && !type.IsCollection)
                return DataPropertyFlags.Calculated;

            return DataPropertyFlags.None;
        }

        public static void ThrowCannotSet(DataProperty property)
        {
            if (property.IsCalculated)
                DataObjectImpl.ThrowCannotSetCalculatedProperty(property.Name);
            DataObjectImpl.ThrowCannotSetCollectionProperty(property.Name);
        }

        /// <summary>
        /// A property of a proxied type takes only proxies, whose targets are what gets stored.
        /// </summary>
        public static object CheckProxyValue(DataProperty property, object value)
        {
            DataType type = property.Type;
            if (value != null && type.IsProxy && !type.IsEnumType && !(value is IDataProxy))
                throw new ArgumentException(SR.ProxyPropertyMustBeSetWithProxyValues(property.Name, type.FullName));
            return value;
        }

        /// <summary>
        /// Enum data types hand out their values as integers; the CLR property needs the enum value.
        /// </summary>
        public static object ToTargetValue<TValue>(object value)
        {
            Type valueType = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
            if (value != null && valueType.IsEnum && !(value is TValue))
                return Enum.ToObject(valueType, value);
            return value;
        }
    }
}
