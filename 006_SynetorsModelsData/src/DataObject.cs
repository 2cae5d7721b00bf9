namespace Synetors.Models.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Synetors.Models.Data.Bindings;
    using Synetors.Models.Data.Bindings.Evaluation;
    using Synetors.Models.Data.Serialization;
    using System.ComponentModel;


    /// <summary>
    /// Base of the data model. Regular values, extension values and binding dependencies are kept
    /// in lazily allocated storage, so an instance that never had a value set, a handler added or a
    /// binding registered holds no arrays.
    /// </summary>
    public class DataObject : INotifyDataPropertyChanged, IEvaluationObserver, IEvaluationDependency, IDataUnbindable
    {
        #region static

        /// <summary>
        /// Member loader for DataTypeInstance. Capacity is set to the exact count of the two events
        /// added below.
        /// </summary>
        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 2;
            collection.Add(PropertyChangedEvent);
            collection.Add(CollectionCreatedEvent);
        }

        /// <summary>
        /// The events below are created from DataTypeInstance, so this field must stay declared
        /// before them; static fields initialize in textual order and moving it later would pass
        /// null to DataEvent.Create.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "It will not be modified after it is instanciated.")]
        public static readonly DataType DataTypeInstance = new DataType(
            typeof(DataObject).Namespace, "DataObject", DataTypeKind.CompositeType,
             typeof(DataObject),
             null,
             null,
             DataObjectImpl.ThrowCreateInstanceNotSupported,
             LoadTypeMembers,
             null);
        /// <summary>
        /// Data event raised when a property of a <see cref="DataObject"/> is changed.
        /// </summary>
        public static readonly DataEvent PropertyChangedEvent = DataEvent.Create<DataPropertyChangedEventArgs>(DataTypeInstance, "PropertyChanged");
        /// <summary>
        /// Data event raised when a <see cref="IDataCollection"/> instance is created.
        /// </summary>
        public static readonly DataEvent CollectionCreatedEvent = DataEvent.Create<DataCollectionCreatedEventArgs>(DataTypeInstance, "CollectionCreated");
        /// <summary>
        /// A read only zero length array of <see cref="DataObject"/>. Immutable.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly", Justification = "Zero length, can only be readed")]
        public static readonly DataObject[] EmptyDataObjects = DataPool.Empty<DataObject>();

        #endregion // static

        #region Members

        /// <summary>
        /// Left as a field so the event manager can read and replace the handler array directly;
        /// null means no handler has been subscribed.
        /// </summary>
        [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate")]
        internal DataEventHandler[] EventHandlers;
        DataDependencyList _dependencies;
        /// <summary>
        /// Holds set values, extension values included. Slots can be empty, so every loop over it
        /// checks DataPropertyDictionary.HasValue before using an entry.
        /// </summary>
        private DataPropertyValue<object>[] _propertyValues;

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Initializates a new instance of <see cref="DataObject"/> class.
        /// </summary>
        public DataObject()
        {
        }

        #endregion // Constructor

        #region Properties

        internal IDataContext DataContext { get; set; }

        #endregion // Properties

        #region Dynamic Properties

        /// <summary>
        /// Occurs when a collection value of this <see cref="DataObject"/> instance has been created.
        /// </summary>
        public event EventHandler<DataCollectionCreatedEventArgs> CollectionCreated
        {
            // Removal does not pass the event, so it goes by the delegate alone.
            add { DataEventManager.Subscribe(this, CollectionCreatedEvent, value); }
            remove { DataEventManager.Unsubscribe(this, value); }
        }

        /// <summary>
        /// Occurs when a property in this <see cref="DataObject"/> instance has been changed.
        /// </summary>
        public event EventHandler<DataPropertyChangedEventArgs> PropertyChanged
        {
            add { DataEventManager.Subscribe(this, PropertyChangedEvent, value); }
            remove { DataEventManager.Unsubscribe(this, value); }
        }

        #endregion // Dynamic Properties

        #region Methods

        /// <summary>
        /// When overriden in derived class, defines the metadata for the current instance.
        /// </summary>
        /// <returns>An instance of <see cref="DataType"/>.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "It is defined with a method to not merge it with properties defined when creating a customn type.")]
        public virtual DataType GetDataType()
        {
            // Any derived type must override this; otherwise it would report the base metadata and
            // its own properties would fail the owner check in GetValueInternal.
            if (this.GetType() != typeof(DataObject))
                throw new System.InvalidOperationException(SR.GetDataTypeWasNotCorrectlyOverwritten);

            return DataTypeInstance;
        }

        internal bool HasCollectionDependencies
        {
            get { return DataDependencyManager.HasCollectionDependencies(_dependencies); }
        }

        /// <summary>
        /// Gets a value that indicates if this instance has event handlers or dependencies registered.
        /// </summary>
        protected internal bool HasPropertyChangedHandlers
        {
            // True when handlers exist or any dependency is registered, so bindings count as
            // listeners even with no event handler attached.
            get { return EventHandlers != null || DataDependency.HasDependencies(_dependencies); }
        }

        /// <summary>
        /// Method intended for internal use, it is not supported for public use; 
        /// supported and stable only for internal use in Models/Models.dll. Not supported for external use, could be changed or
        /// removed withou notice.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Defining it as a method shows that it could more expensive than read a field.")]
        public IEnumerable<DataPropertyValue> GetExtensionProperties()
        {
            // Nothing has been stored yet, so there are no extension values to yield.
            if (_propertyValues == null)
                yield break;

            for (int i = 0; i < _propertyValues.Length; i++)
            {
                var property = _propertyValues[i].Property;

                if (!DataPropertyDictionary.HasValue(property))
                    continue;

                // Regular properties share the same storage and are skipped here; only extension
                // properties are listed.
                if (!property.IsExtension)
                    continue;

                if (property.IsHidden)
                    continue;

                yield return new DataPropertyValue(property, _propertyValues[i].Value);
            }
        }

        /// <summary>
        /// Returns an string representation of this instance.
        /// </summary>
        /// <returns>A <see cref="string"/> that will be the string representation of this instance.</returns>
        public override string ToString()
        {
            // This calls the virtual GetDataType, so a derived type that did not override it
            // throws here as well.
            return "DataObject: " + this.GetDataType().Name;
        }

        #endregion // Methods

        #region Virtual Methods

        /// <summary>
        /// Gets the value of the specified property.
        /// </summary>
        /// <param name="property">The property of which the value will be get.</param>
        /// <returns>The value of the property.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="property"/> is <b>null</b>.
        /// </exception>
        /// <exception cref="InvalidPropertyException">
        /// <em>In Proxy</em><br/>
        /// <paramref name="property"/> is not defined in the underlying type.
        /// </exception>
        protected virtual object GetValue(DataProperty property, bool createDefaultInstance)
        {
            return this.GetValueInternal(property, createDefaultInstance);
        }

        protected virtual void SetParent(DataObject parent, DataProperty property)
        {
        }

        /// <summary>
        /// Determines if the property is in its default state.
        /// </summary>
        /// <param name="property">The property that will be evaluated.</param>
        /// <returns><see langword="true"/> if the specified could be reset; otherwise, <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="property"/> is <b>null</b>.
        /// </exception>
        /// <exception cref="InvalidPropertyException">
        /// <em>In Proxy</em><br/>
        /// <paramref name="property"/> is not defined in the underlying type.
        /// </exception>
        /// <exception cref="InvalidDataOwnerException">
        /// <em>In native custom data types.</em><br/>
        /// The <paramref name="property"/> is not owned ore is not valid with this instance.
        /// </exception>
        protected virtual bool HasDefaultValue(DataProperty property)
        {
            // An extension property counts as default exactly when no value is stored for it,
            // whatever that value is.
            if (property.IsExtension)
            {
                // NOTICE: DO NOT CHANGE THIS IF-STATEMENT, SOME OBSERVERS WILL USE THIS RESPONSE TO INIT THEIR STATE, REMOVE THIS
                //         COULD LEAD TO SOME PREFORMANCE ISSUES.
                return !DataPropertyDictionary.Contains(this, property, _propertyValues);
            }

            // Event commands live in the event manager rather than in the value storage, so the
            // default state means no command is attached.
            if (property.IsEventCommand)
            {
                var command = DataEventManager.GetCommand(this, (DataEventCommandProperty)property);
                return command == null;
            }

            // A property with a custom default never reports the default state, even when its
            // current value equals DefaultValue.
            return (!property.HasCustomDefault && object.Equals(property.GetValue(this), property.DefaultValue));
        }

        /// <summary>
        /// Resets the property to its default state.
        /// </summary>
        /// <param name="property">The property that will be reset.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="property"/> is <b>null</b>.
        /// </exception>
        /// <exception cref="InvalidPropertyException">
        /// <em>In Proxy</em><br/>
        /// <paramref name="property"/> is not defined in the underlying type.
        /// </exception>
        /// <exception cref="InvalidDataOwnerException">
        /// <em>In native custom data types.</em><br/>
        /// The <paramref name="property"/> is not owned ore is not valid with this instance.
        /// </exception>
        protected virtual void Reset(DataProperty property)
        {
            if (property.IsExtension)
            {
                object oldValue;

                // Notification happens only when a stored value was actually removed, so resetting
                // an unset extension raises nothing.
                if (DataPropertyDictionary.Remove(this, property, ref _propertyValues, out oldValue))
                {
                    DataObjectImpl.NotifyReset(property, this, oldValue);
                }
            }
            else if (property.IsEventCommand)
            {
                DataEventManager.RemoveCommand(this, (DataEventCommandProperty)property);
            }
            else
            {
                // Regular properties are reset through the property itself, which assigns its
                // default value.
                property.SetDefaultValue(this);
            }
        }

        /// <summary>
        /// Sets a new value to the specified property.
        /// </summary>
        /// <param name="property">The property which will gain a new value.</param>
        /// <param name="value">The new value for the property.</param>
        protected virtual void SetValue(DataProperty property, object value)
        {
            this.SetValueInternal(property, value);
        }

        /// <summary>
        /// Sets a property kept in a field of the generated class and raises its notifications
        /// (see <see cref="DataObjectImpl.SetValue{T}"/>).
        /// </summary>
        protected void SetValue<T>(DataProperty property, T value, Action<T, T> propertyChanged, ref T field)
        {
            DataObjectImpl.SetValue(this, property, value, propertyChanged, ref field);
        }

        /// <summary>
        /// Tries to get the value of a specified property.
        /// </summary>
        /// <typeparam name="T">The expected value type.</typeparam>
        /// <param name="property">The property whose value will be sought.</param>
        /// <param name="value">The value of the property would be gotten on this argument.</param>
        /// <returns><see langword="true"/> if the property has an explicit value; otherwise, <see langword="false"/>.</returns>
        protected bool TryGetValue<T>(DataProperty property, out T value)
        {
            object o;

            // The result is true only when a command is attached. A null command cast to a value
            // type T throws here.
            if (property.IsEventCommand)
            {
                o = DataEventManager.GetCommand(this, (DataEventCommandProperty)property);
                value = (T)o;
                return (o != null);

            }
            else if (DataPropertyDictionary.TryGetValue(this, property, _propertyValues, out o))
            {
                value = (T)o;
                return true;
            }
            else
            {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Called when the owner is unset.
        /// </summary>
        protected virtual void UnsetParent(DataObject parent)
        {
        }

        /// <summary>
        /// Raises the specified data event on this instance.
        /// </summary>
        /// <typeparam name="TArgs">The type of the event arguments.</typeparam>
        /// <param name="evnt">The event to raise.</param>
        /// <param name="args">The event arguments.</param>
        protected void Raise<TArgs>(DataEvent evnt, TArgs args) where TArgs : EventArgs
        {
            // Begin and End bracket the raise, and the finally block makes sure End runs even when
            // a handler throws.
            var array = DataEventManager.BeginRaiseEvent(this);

            try
            {
                DataEventManager.Raise<TArgs>(array, this, evnt, args);
            }
            finally
            {
                DataEventManager.EndRaiseEvent(array);
            }
        }

        /// <summary>
        /// Updates dependencies with the specified property change.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected void UpdateDependencies(string propertyName)
        {
            // Skips the begin/end pair entirely when no dependency was ever registered.
            if (_dependencies == null)
                return;

            int c;
            // c is the number of valid entries, which may be fewer than the array length.
            DataDependency[] array = this.BeginUpdateDependencies(out c);

            try
            {
                DataDependencyManager.UpdateDependencies(array, c, propertyName);
            }
            finally
            {
                DataDependencyManager.EndUpdateDependencies(array);
            }
        }

        #endregion // Virtual Methods

        #region Internal Methods

        /// <summary>
        /// Count the number of extension properties.
        /// </summary>
        internal int CountExtensionProperty(Func<DataProperty, bool> ignoreFunc)
        {
            int count = 0;

            if (_propertyValues != null)
            {
                for (int i = 0; i < _propertyValues.Length; i++)
                {
                    DataProperty property = _propertyValues[i].Property;

                    if (!DataPropertyDictionary.HasValue(property))
                        continue;

                    if (!property.IsExtension)
                        continue;

                    if (property.IsHidden)
                        continue;

                    // A null ignoreFunc counts every visible extension property.
                    if (ignoreFunc != null && ignoreFunc(property))
                        continue;

                    count++;
                }
            }

            return count;
        }
        #endregion // Internal Methods

        #region InvokeHelpers


        internal object InvokeGetValue(DataProperty property, bool createDefaultInstance)
        {
            // For extension and event-command properties on non-proxy types, the virtual overrides
            // are bypassed and the base storage is used directly; proxy types still go through
            // their overrides.
            if ((property.Flags & (DataPropertyFlags.Extension | DataPropertyFlags.EventCommand)) != 0)
            {
                if (!this.GetDataType().IsProxy)
                {
                    return this.GetValueInternal(property, createDefaultInstance);
                }
            }

            return this.GetValue(property, createDefaultInstance);
        }

        internal void InvokeSetValue(DataProperty property, object value)
        {
            if ((property.Flags & (DataPropertyFlags.Extension | DataPropertyFlags.EventCommand)) != 0)
            {
                if (!this.GetDataType().IsProxy)
                {
                    this.SetValueInternal(property, value);
                    return;
                }
            }

            this.SetValue(property, value);
        }

        internal void InvokeSetParent(DataObject parent, DataProperty property)
        {
            this.SetParent(parent, property);
        }

        internal void InvokeUnsetParent(DataObject parent)
        {
            this.UnsetParent(parent);
        }

        internal bool InvokeHasDefaultValue(DataProperty property)
        {
            return this.HasDefaultValue(property);
        }

        internal void InvokeReset(DataProperty property)
        {
            this.Reset(property);
        }

        #endregion // InvokeHelpers

        #region NotifyChanged

        internal void NotifyPropertyChanged(DataProperty property, object oldValue, object newValue)
        {
            DataObjectImpl.NotifyValueSet(this, property, oldValue, newValue, null);
        }

        internal void NotifyCalculatedPropertyChanged<TObject, TValue>(DataPropertyExpression<TObject, TValue> expression)
            where TObject : DataObject
        {
            DataObjectImpl.NotifyCalculatedValueSet(this, expression);
        }

        internal void NotifyEventSubscribed(DataEvent evnt)
        {
            // Subscribing an event is treated as a change of the member with the event's name, so
            // dependencies on that name re-evaluate.
            this.UpdateDependencies(evnt.Name);
        }

        #endregion // NotifyChanged

        #region SetSilentValue

        /// <summary>
        /// Sets a value that won't raise changed notification, never use this method to initializate any property during normal execution, only can be used to initializate objects.
        /// This method won't validate the value.
        /// </summary>
        /// <param name="property">Property to set.</param>
        /// <param name="value">Value to set.</param>
        /// <returns><b>True</b> Value was changed.</returns>
        internal bool SetSilentValueInternal(DataProperty property, object value)
        {
            object oldValue;

            // Writes straight to storage with no validation, no dependency update and no
            // notification; the return value is the storage's report of whether anything changed.
            return DataPropertyDictionary.SetValue(this, property, value, ref _propertyValues, out oldValue);
        }

        #endregion // SetSilentValue

        #region Write

        internal void Write(IDataPropertyWriter writer)
        {
            this.WriteValues(writer);
        }

        /// <summary>
        /// Called when serializing an <see cref="DataObject"/>.
        /// </summary>
        /// <param name="writer">The <see cref="IDataPropertyWriter"/> being used.</param>
        protected virtual void WriteValues(IDataPropertyWriter writer)
        {
            if (_propertyValues != null)
            {
                for (int i = 0; i < _propertyValues.Length; i++)
                {
                    DataProperty property = _propertyValues[i].Property;

                    if (!DataPropertyDictionary.HasValue(property))
                        continue;

                    if (property.IsHidden)
                        continue;

                    object value = _propertyValues[i].Value;

                    // This token is stored in place of a real value, so the actual value is
                    // fetched through the virtual GetValue.
                    if (value == DataProxyImpl.ValueChangedToken)
                    {
                        value = this.GetValue(property, true);
                    }

                    // Collections with a null default are written only when they hold items, so an
                    // empty lazily created collection does not appear in the output. Any other
                    // value is written as it is.
                    if (!property.Type.IsCollection || (property.DefaultValue != null) || ((IDataCollection)value).Count > 0)
                        writer.WriteObject(property, value);
                }
            }

            // Event commands are kept apart from the value storage and are written after the
            // property values.
            DataObjectImpl.WriteEventCommands(this, writer);
        }

        #endregion // Write

        #region Private Methods

        private object GetDefaultCollectionValue(DataProperty property)
        {
            // The collection's concrete type must have a public parameterless constructor, because
            // Activator.CreateInstance is used.
            var value = (IDataCollection)Activator.CreateInstance(property.Type.InstanceType);
            // The new collection is stored before the notification so that handlers reading the
            // property get this same instance instead of creating another.
            this.SetSilentValueInternal(property, value);

            DataObjectImpl.NotifyCollectionCreated(this, property, value);

            return value;
        }

        /// <summary>
        /// Gets the value of the specified property, creating a default collection instance when requested.
        /// </summary>
        private object GetValueInternal(DataProperty property, bool createDefaultInstance)
        {
            if (property.IsEventCommand)
            {
                return DataEventManager.GetCommand(this, (DataEventCommandProperty)property);
            }

            object value;

            if (!DataPropertyDictionary.TryGetValue(this, property, _propertyValues, out value))
            {
                // The owner check runs only when no value is stored. Extension properties may be
                // read on any type, while regular ones must belong to this type or one of its
                // bases.
                if (!property.IsExtension && !property.OwnerDataType.IsAssignableFrom(this.GetDataType()))
                    throw new ArgumentException(SR.PropertyNotDefinedInType(property.Name, this.GetDataType().FullName));

                // Without createDefaultInstance, an unset collection property returns DefaultValue
                // and nothing is created or stored.
                value = createDefaultInstance && property.Type.IsCollection ? this.GetDefaultCollectionValue(property) : property.DefaultValue;
            }

            return value;
        }

        /// <summary>
        /// Validates the specified property can be set and the value does not throw any exception.
        /// </summary>
        private void SetValueInternal(DataProperty property, object value)
        {
            // Collection properties cannot be replaced; they are created on first read and their
            // contents are changed instead.
            if (property.Type.IsCollection)
            {
                DataObjectImpl.ThrowCannotSetCollectionProperty(property.Name);
            }

            if (property.IsEventCommand)
            {
                DataEventManager.SetCommand(this, (DataEventCommandProperty)property, (DataEventCommand)value);
                return;
            }

            // Validation runs before storage, so a value that fails validation leaves the old
            // value and raises nothing.
            property.InvokeValidate(this, value);

            object oldValue;

            if (DataPropertyDictionary.SetValue(this, property, value, ref _propertyValues, out oldValue))
            {
                // We trigger this here to make sure it will happen in all versions.
                this.NotifyValueWritten(property);

                // the call to IsSilentSetValue is deferred so notification change can be silenced on a per property
                // per object basis for views mostly.
                DataObjectImpl.NotifyValueSet(this, property, oldValue, value, null);
            }
        }

        #endregion // Private Methods

        #region Dependencies Implementation

        internal void NotifyValueWritten(DataProperty property)
        {
            DataDependencyManager.NotifyValueWritten(property, _dependencies);
        }

        /// <summary>
        /// Registers a dependency on the specified member.
        /// </summary>
        bool IEvaluationObserver.RegisterDependency(object obj, Type extensionPropertyOwner, string memberName, IEvaluationSource source)
        {
            // The observer's object and owner type are ignored; the dependency is recorded against
            // this instance by member name only. Always reports success.
            DataDependencyManager.RegisterDependency(memberName, source, ref _dependencies);
            return true;
        }

        internal bool HasBindingValue(DataProperty property)
        {
            return DataDependencyManager.HasBindingValue(property, _dependencies);
        }

        bool IEvaluationObserver.RegisterBoundProperty(object obj, Type extensionPropertyOwner, string propertyName, IEvaluationSource source)
        {
            DataDependencyManager.RegisterBoundProperty(extensionPropertyOwner, propertyName, source, ref _dependencies);
            return true;
        }

        internal void RegisterCollectionDependency(DataCollectionDependencyHandler handler)
        {
            DataDependencyManager.RegisterCollectionDependency(handler, ref _dependencies);
        }

        internal bool UnregisterCollectionDependency(DataCollectionDependencyHandler handler)
        {
            return DataDependencyManager.UnregisterCollectionDependency(handler, _dependencies);
        }

        void IEvaluationDependency.UnregisterDependencies(IEvaluationSource source1, IEvaluationSource source2)
        {
            DataDependencyManager.UnregisterDependencies(source1, source2, _dependencies);
        }

        internal DataDependency[] BeginUpdateDependencies(out int count)
        {
            return DataDependencyManager.BeginUpdateDependencies(_dependencies, out count);
        }

        internal void EndUpdateDependencies(DataDependency[] array)
        {
            DataDependencyManager.EndUpdateDependencies(array);
        }

        #endregion // Dependencies Implementation

        #region IDataUnbindable Members

        void IDataUnbindable.Unbind()
        {
            // Unregisters every dependency of this instance, not only those of a single source.
            DataDependencyManager.UnregisterDependencies(_dependencies);
        }

        #endregion // IDataUnbindable Members

        #region Internal Helpers

        /// <summary>
        /// Uses the default equality comparer for T, so equatable value types are compared without
        /// boxing.
        /// </summary>
        internal static bool EqualValues<T>(T value1, T value2)
        {
            return EqualityComparer<T>.Default.Equals(value1, value2);
        }
        #endregion // Internal Helpers
    }
}
