namespace Synetors.Models.Data
{
    using System;
    using System.Collections.Generic;
    using Synetors.Models.Data.Serialization;

    /// <summary>Wraps a plain CLR object so that it takes part in the data model as a <see cref="DataObject"/>.</summary>
    /// <typeparam name="T">The CLR type of the wrapped object.</typeparam>
    /// <remarks><para>The properties of the proxy are described by its <see cref="DataProxyType"/>: reading or writing them
    /// reads or writes the members of <see cref="Target"/>, and writes raise <see cref="DataObject.PropertyChanged"/>.
    /// Values of proxied types are handed out wrapped in their own proxies, which remember this proxy as their parent so that
    /// a change below marks the property holding them as modified here.</para>
    /// <para>Member properties written through the proxy are marked in the value storage with
    /// <see cref="DataProxyImpl.ValueChangedToken"/>; <see cref="DataObject.WriteValues"/> then reads their real value
    /// through <see cref="GetValue"/>. A proxy over an object that already existed (not new) writes all its member
    /// properties.</para></remarks>
    public class DataObjectProxy<T> : DataObject, IDataProxy<T>
    {
        #region Fields

        private readonly DataProxyType _dataType;
        private readonly bool _isNew;
        private T _target;
        private bool _isModified;
        private bool _markingParents;
        /// <summary>
        /// The proxies holding this one as the value of one of their properties, with that property.
        /// Null until the first registration.
        /// </summary>
        private List<KeyValuePair<IDataProxy, DataProperty>> _parents;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataObjectProxy{T}"/> class.
        /// </summary>
        /// <param name="type">The proxy type describing the members of <paramref name="target"/>.</param>
        /// <param name="target">The object being wrapped.</param>
        /// <param name="isNew"><c>true</c> if <paramref name="target"/> was just created for this proxy and still holds
        /// its initial values; <c>false</c> if an existing object is being wrapped.</param>
        public DataObjectProxy(DataProxyType type, T target, bool isNew)
        {
            this._dataType = type;
            this._target = target;
            this._isNew = isNew;

            // A target made for this proxy has no other proxy yet; caching this one lets
            // DataProxyMapper.GetProxy return it for the target.
            if (isNew)
                DataProxyMapper.RegisterProxyInCache(this, type);
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the object wrapped by this proxy.</summary>
        public T Target
        {
            get { return this._target; }
        }

        /// <summary>Gets the object wrapped by this proxy.</summary>
        public object TargetObject
        {
            get { return this._target; }
        }

        /// <summary>Gets a value indicating whether the proxy was changed through the data model since it was created.</summary>
        public bool IsModified
        {
            get { return this._isModified; }
        }

        #endregion Properties

        #region Events

        /// <summary>Occurs the first time a proxied value is read from a property of this proxy.</summary>
        public event EventHandler<DataProxyPropertyGetEventArgs> ProxyPropertyFirstGet;

        #endregion Events

        #region Methods

        #region Public Methods

        /// <summary>
        /// Returns the <see cref="DataProxyType"/> this proxy was created with.
        /// </summary>
        /// <returns>The data type of the proxy.</returns>
        public override DataType GetDataType()
        {
            return this._dataType;
        }

        /// <summary>
        /// Marks the proxy as modified, and the properties of the parent proxies that hold it.
        /// </summary>
        public void MarkModified()
        {
            this._isModified = true;

            // A proxy reached again while its parents are being marked stops the walk, so parent
            // links that form a cycle end.
            if (this._parents == null || this._markingParents)
                return;

            this._markingParents = true;
            try
            {
                var parents = this._parents.ToArray();
                for (int i = 0; i < parents.Length; i++)
                {
                    // A value-type target is a copy of the parent's value, so it is written back
                    // to the parent, which marks the parent's property as well.
                    if (this._dataType.IsProxyValueType)
                        parents[i].Value.SetValue((DataObject)parents[i].Key, this);
                    else
                        parents[i].Key.MarkProxyPropertyModified(parents[i].Value);
                }
            }
            finally
            {
                this._markingParents = false;
            }
        }

        /// <summary>
        /// Marks the specified property as modified so that its value is persisted, and the proxy itself as modified.
        /// </summary>
        /// <param name="property">The modified property.</param>
        public void MarkProxyPropertyModified(DataProperty property)
        {
            // Collection and extension values are written whenever they are set (see WriteValues),
            // so only plain member properties are tracked in the value storage.
            if (!property.IsExtension && !property.Type.IsCollection)
                this.SetSilentValueInternal(property, DataProxyImpl.ValueChangedToken);

            this.MarkModified();
        }

        /// <summary>
        /// Registers a proxy holding this one as the value of <paramref name="parentProperty"/>.
        /// </summary>
        /// <param name="parent">The parent proxy.</param>
        /// <param name="parentProperty">The property of the parent that holds this proxy.</param>
        /// <returns><c>true</c> if the link is new; <c>false</c> if it was already registered.</returns>
        public bool RegisterParentProxy(IDataProxy parent, DataProperty parentProperty)
        {
            if (this._parents == null)
                this._parents = new List<KeyValuePair<IDataProxy, DataProperty>>(1);
            else if (this.IndexOfParent(parent, parentProperty) >= 0)
                return false;

            this._parents.Add(new KeyValuePair<IDataProxy, DataProperty>(parent, parentProperty));
            return true;
        }

        /// <summary>
        /// Removes a link registered with <see cref="RegisterParentProxy"/>.
        /// </summary>
        /// <param name="parent">The parent proxy.</param>
        /// <param name="parentProperty">The property of the parent that held this proxy.</param>
        public void UnregisterParentProxy(IDataProxy parent, DataProperty parentProperty)
        {
            int index = this.IndexOfParent(parent, parentProperty);
            if (index >= 0)
                this._parents.RemoveAt(index);
        }

        /// <summary>
        /// Called when a proxied value of <paramref name="property"/> was handed out for the first time; raises
        /// <see cref="ProxyPropertyFirstGet"/>.
        /// </summary>
        /// <param name="value">The proxy of the value.</param>
        /// <param name="property">The property that holds the value.</param>
        public void RegisterGetProxyFromProperty(IDataProxy value, DataProperty property)
        {
            var handler = this.ProxyPropertyFirstGet;
            if (handler != null)
                handler(this, new DataProxyPropertyGetEventArgs(this, property, value));
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Lets a property change the wrapped object in place, which value-type targets need.
        /// </summary>
        internal void ModifyTarget<TValue>(IDataObjectProxyTargetModifier<T, TValue> modifier, TValue value)
        {
            modifier.ModifyProxyTarget(ref this._target, value);
        }

        #endregion Internal Methods

        #region Protected Methods

        /// <summary>
        /// Gets the value of the specified property, reading the wrapped object for the properties of the proxy type.
        /// </summary>
        /// <param name="property">The property to read.</param>
        /// <param name="createDefaultInstance">Used only for properties stored by the <see cref="DataObject"/> itself.</param>
        /// <returns>The value of the property; values of proxied types are returned as proxies.</returns>
        protected override object GetValue(DataProperty property, bool createDefaultInstance)
        {
            var memberProperty = property as DataProxyProperty<T>;
            if (memberProperty != null)
            {
                object value = memberProperty.GetProxyValue(this);
                // As for the collections of a DataObject, a missing collection is created on
                // request, so that readers can fill it.
                if (value == null && createDefaultInstance && property.Type.IsCollection)
                    value = this.CreateDefaultCollection(memberProperty);
                return value;
            }

            // A property of a base type's proxy takes any proxy of a derived type.
            var referenceProperty = property as IDataProxyReferenceProperty<T>;
            if (referenceProperty != null)
                return referenceProperty.GetProxyValue(this);

            var extensionProperty = property as IDataProxyExtensionProperty;
            if (extensionProperty != null)
                return extensionProperty.GetProxyValue(this);

            return base.GetValue(property, createDefaultInstance);
        }

        /// <summary>
        /// Sets the value of the specified property, writing the wrapped object for the properties of the proxy type.
        /// </summary>
        /// <param name="property">The property to write.</param>
        /// <param name="value">The new value; values of proxied types must be proxies.</param>
        protected override void SetValue(DataProperty property, object value)
        {
            object oldValue;

            var memberProperty = property as DataProxyProperty<T>;
            if (memberProperty != null)
            {
                oldValue = memberProperty.GetProxyValue(this);
                memberProperty.SetProxyValue(this, value);
            }
            else
            {
                var referenceProperty = property as IDataProxyReferenceProperty<T>;
                if (referenceProperty != null)
                {
                    oldValue = referenceProperty.GetProxyValue(this);
                    referenceProperty.SetProxyValue(this, value);
                }
                else
                {
                    var extensionProperty = property as IDataProxyExtensionProperty;
                    if (extensionProperty == null)
                    {
                        base.SetValue(property, value);
                        return;
                    }

                    oldValue = extensionProperty.GetProxyValue(this);
                    extensionProperty.SetProxyValue(this, value);
                }
            }

            this.NotifyProxyValueSet(property, oldValue, this.GetValue(property, false));
        }

        /// <summary>
        /// Determines whether the specified property holds its default value.
        /// </summary>
        /// <param name="property">The property to check.</param>
        /// <returns><c>true</c> if the value equals <see cref="DataProperty.DefaultValue"/>.</returns>
        protected override bool HasDefaultValue(DataProperty property)
        {
            // Extension properties of the proxy type keep their values in the wrapped object, not
            // in the value storage the base looks at.
            if (property is IDataProxyExtensionProperty)
                return object.Equals(this.GetValue(property, false), property.DefaultValue);

            return base.HasDefaultValue(property);
        }

        /// <summary>
        /// Resets the specified property to its default value.
        /// </summary>
        /// <param name="property">The property to reset.</param>
        protected override void Reset(DataProperty property)
        {
            if (property is IDataProxyExtensionProperty)
            {
                this.SetValue(property, property.DefaultValue);
                return;
            }

            base.Reset(property);
        }

        /// <summary>
        /// Writes the persisted values of this proxy.
        /// </summary>
        /// <param name="writer">The writer receiving the values.</param>
        protected override void WriteValues(IDataPropertyWriter writer)
        {
            var members = this._dataType.Members;
            for (int i = 0; i < members.Count; i++)
            {
                var property = members[i] as DataProperty;
                if (property == null || !property.IsPersistent)
                    continue;

                if (property.IsExtension || property.Type.IsCollection)
                {
                    // Written whenever set; the writer drops default values and empty collections.
                    object value = this.GetValue(property, false);
                    if (value != null)
                        writer.WriteObject(property, value);
                }
                else if (!this._isNew && !this._dataType.IsCollection)
                {
                    // Any member of an object that existed before its proxy may differ from a new
                    // instance, so all of them are written. A collection persists its items.
                    this.SetSilentValueInternal(property, DataProxyImpl.ValueChangedToken);
                }
            }

            base.WriteValues(writer);
        }

        #endregion Protected Methods

        #region Private Methods

        private object CreateDefaultCollection(DataProxyProperty<T> property)
        {
            var collection = (IDataCollection)property.Type.CreateInstance();
            property.SetProxyValue(this, collection);
            DataObjectImpl.NotifyCollectionCreated(this, property, collection);
            return collection;
        }

        private int IndexOfParent(IDataProxy parent, DataProperty parentProperty)
        {
            if (this._parents != null)
            {
                for (int i = 0; i < this._parents.Count; i++)
                {
                    if (this._parents[i].Key == parent && this._parents[i].Value == parentProperty)
                        return i;
                }
            }

            return -1;
        }

        private void NotifyProxyValueSet(DataProperty property, object oldValue, object newValue)
        {
            if (object.Equals(oldValue, newValue))
                return;

            // The replaced proxy no longer belongs to this property.
            var oldProxy = oldValue as IDataProxy;
            if (oldProxy != null)
                oldProxy.UnregisterParentProxy(this, property);

            this.NotifyValueWritten(property);
            this.MarkProxyPropertyModified(property);
            DataObjectImpl.NotifyValueSet(this, property, oldValue, newValue, null);
        }

        #endregion Private Methods

        #endregion Methods
    }
}
