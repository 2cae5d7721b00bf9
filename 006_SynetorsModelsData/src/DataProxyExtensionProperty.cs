namespace Synetors.Models.Data
{
    using System;
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// An extension property of a proxy type, backed by an attached-style <see cref="DependencyProperty"/> of the
    /// target type and its static Get/Set accessor methods.
    /// </summary>
    /// <typeparam name="TProxy">The CLR type of the proxies of the owner type.</typeparam>
    /// <typeparam name="TValue">The CLR type of the property value.</typeparam>
    public class DataProxyExtensionProperty<TProxy, TValue> : DataProperty, IDataProxyExtensionProperty
    {
        #region Fields

        private DependencyProperty _dependencyProperty;
        private MethodInfo _getMethod;
        private MethodInfo _setMethod;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProxyExtensionProperty{TProxy, TValue}"/> class.
        /// </summary>
        public DataProxyExtensionProperty()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the dependency property this property stands for.</summary>
        public DependencyProperty DependencyProperty
        {
            get { return this._dependencyProperty; }
        }

        #endregion Properties

        #region Methods

        void IDataProxyExtensionProperty.Initialize(DataType ownerDataType, string name, DependencyProperty property, MethodInfo getMethod, MethodInfo setMethod, DataType type)
        {
            this._dependencyProperty = property;
            this._getMethod = getMethod;
            this._setMethod = setMethod;

            // Without a setter the value can only be read, so it is not persisted.
            DataPropertyFlags flags = DataPropertyFlags.Extension;
            if (setMethod == null)
                flags |= DataPropertyFlags.Calculated;

            PropertyMetadata metadata = property.DefaultMetadata;
            object defaultValue = metadata != null ? metadata.DefaultValue : default(TValue);
            this.Initialize(ownerDataType, name, type, defaultValue, flags);
        }

        /// <summary>
        /// Reads the value through the static Get accessor of the target type.
        /// </summary>
        public object GetProxyValue(IDataProxy obj)
        {
            return this._getMethod.Invoke(null, new object[] { obj.TargetObject });
        }

        /// <summary>
        /// Writes the value through the static Set accessor of the target type.
        /// </summary>
        public void SetProxyValue(IDataProxy obj, object value)
        {
            if (this._setMethod == null)
                DataObjectImpl.ThrowCannotSetCalculatedProperty(this.Name);

            this._setMethod.Invoke(null, new object[] { obj.TargetObject, DataProxyPropertyHelper.ToTargetValue<TValue>(value) });
        }

        #endregion Methods
    }
}
