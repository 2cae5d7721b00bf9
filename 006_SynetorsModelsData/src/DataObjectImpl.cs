namespace Synetors.Models.Data
{
    #region Using Directives

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using Synetors.Models.Data.Bindings.Evaluation;
    using Synetors.Models.Data.Serialization;

    #endregion // Using Directives

    /// <summary>
    /// Provides the implementation of getter and setter methods in a data object's generated source.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public static class DataObjectImpl
    {
        #region Validation Methods

        /// <summary>
        /// Throws an exception if the specified string value is null.
        /// </summary>
        /// <param name="value">The string value to validate.</param>
        /// <param name="propertyName">The name of the property being validated. Used for the exception message.</param>
        public static void ValidateStringValue(string value, string propertyName)
        {
            // Only null is rejected; the empty string passes.
            if (value == null)
                ThrowPropertyCannotBeNull(propertyName);
        }

        #endregion // Validation Methods

        #region Generated Code Helpers

        /// <summary>
        /// Sets an object on the parent's field; fires property-level event notifications.
        /// </summary>
        /// <remarks>
        /// This helper is intended to be called from inside generated object property setters for reference-typed properties. 
        /// </remarks>
        /// <param name="obj">The parent containing the field being set.</param>
        /// <param name="property">The data property of the field being set.</param>
        /// <param name="value">The value to set on the field.</param>
        /// <param name="propertyChanged">
        ///     A <see cref="System.Action{T}"/> delegate that forwards to the parent object's CLR event.
        ///     This event is immediately raised before the <see cref="DataObject.PropertyChangedEvent"/> on the <paramref name="obj">parent</paramref>.
        /// </param>
        /// <param name="field">As a <see langword="ref"/> parameter, this name code variable must have the same as data member.</param>
        public static void SetObjectValue(DataObject obj, DataProperty property, object value, Action<object, object> propertyChanged, ref object field)
        {
            // lets compute the reference now...
            object oldValue = field;
            // The field is written before any notification, so handlers already see the new value
            // when they read the property.
            field = value;

            // Runs for every write, even when the new value equals the old one.
            obj.NotifyValueWritten(property);

            // notify the getting dependencies because the value has changed...
            DataObject newValueDataObject = value as DataObject;
            DataObject oldValueDataObject = oldValue as DataObject;
 
            // Parent bookkeeping only matters when either side is a DataObject; plain values skip
            // it.
            if (newValueDataObject != null || oldValueDataObject != null)
            {
                // Parent links are kept only when IsSetParent holds and the property is not itself
                // the parent link. Setting a parent link must not make the parent a child of this
                // object.
                if (property.IsSetParent)
                {
                    if (!property.IsParent)
                    {
                        // set the parent of the old value to null and the parent of the new value to this object...
                        SetObjectParent(obj, oldValueDataObject, newValueDataObject, property);
                    }
                }
            }

            // notify the data object and data context that the value has changed...
            NotifyValueSet(obj, property, oldValue, value, propertyChanged);
        }

        /// <summary>
        /// Sets a data object on the parent's field; fires property-level event notifications.
        /// </summary>
        /// <remarks>
        /// This helper is intended to be called from inside generated object property setters for data object properties.
        /// Note that this method is provided as a performance optimization because it doesn't need to unbox the value to examine it.
        /// </remarks>
        /// <param name="obj">The parent containing the field being set.</param>
        /// <param name="property">The data property of the field being set.</param>
        /// <param name="value">The value to set on the field.</param>
        /// <param name="propertyChanged">
        ///     A <see cref="System.Action{T}"/> delegate that forwards to the parent data object's CLR event.
        ///     This event is immediately raised before the <see cref="DataObject.PropertyChangedEvent"/> on the <paramref name="obj">parent</paramref>.
        /// </param>
        /// <param name="field">As a <see langword="ref"/> parameter, this field must be named the same as corresponding class member.</param>
        public static void SetDataObjectValue<T>(DataObject obj, DataProperty property, T value, Action<T, T> propertyChanged, ref T field)
            where T : DataObject
        {
            // lets compute the reference now...
            T oldValue = field;
            field = value;

            obj.NotifyValueWritten(property);

            if (property.IsSetParent)
            {
                if (!property.IsParent)
                {
                    // set the parent of the old value to null and the parent of the new value to this object...
                    SetObjectParent(obj, oldValue, value, property);
                }
            }

            // notify the data object and data context that the value has changed...
            NotifyValueSet(obj, property, oldValue, value, propertyChanged);
        }

        /// <summary>
        /// Sets a value type on the parent's field; fires property-level event notifications.
        /// </summary>
        /// <remarks>
        /// This helper is intended to be called from inside generated object property setters for value-typed properties. 
        /// </remarks>
        /// <param name="obj">The parent containing the field being set.</param>
        /// <param name="property">The data property of the field being set.</param>
        /// <param name="value">The value to set on the field.</param>
        /// <param name="propertyChanged">
        ///     A <see cref="System.Action{T}"/> delegate that forwards to the parent value type's CLR event.
        ///     This event is immediately raised before the <see cref="DataObject.PropertyChangedEvent"/> on the <paramref name="obj">parent</paramref>.
        /// </param>
        /// <param name="field">As a <see langword="ref"/> parameter, this field must be named the same as corresponding class member.</param>
        public static void SetValue<T>(DataObject obj, DataProperty property, T value, Action<T, T> propertyChanged, ref T field)
        {
            // No equality check here, so assigning an equal value still raises notifications.
            T oldValue = field;
            field = value;

            obj.NotifyValueWritten(property);

            NotifyValueSet(obj, property, oldValue, value, propertyChanged);
        }

        /// <summary>
        /// Sets a nullable value type on the parent's field; fires property-level event notifications.
        /// </summary>
        /// <remarks>
        /// This helper is intended to be called from inside generated object property setters for nullable, value-typed properties. 
        /// </remarks>
        /// <param name="obj">The parent containing the field being set.</param>
        /// <param name="property">The data property of the field being set.</param>
        /// <param name="value">The value to set on the field.</param>
        /// <param name="field">As a <see langword="ref"/> parameter, this field must be named the same as corresponding class member.</param>
        /// <param name="propertyChanged">
        ///     A <see cref="System.Action{T}"/> delegate that forwards to the nullable value type's CLR event.
        ///     This event is immediately raised before the <see cref="DataObject.PropertyChangedEvent"/> on the <paramref name="obj">parent</paramref>.
        /// </param>
        public static void SetValue<T>(DataObject obj, DataProperty property, T value, ref Nullable<T> field, Action<T, T> propertyChanged)
            where T : struct
        {
            // A null old value is reported as default(T), so a change from null to 0 reports 0 ->
            // 0.
            T oldValue = field.HasValue ? field.Value : default(T);
            field = value;

            obj.NotifyValueWritten(property);

            NotifyValueSet(obj, property, oldValue, value, propertyChanged);
        }

        /// <summary>
        /// Sets a property of an object in generated object code with <see cref="DataPropertyFlags.ParentProperty"/>.
        /// </summary>
        /// <param name="obj">The parent containing the field being set.</param>
        /// <param name="property">The data property of the field being set.</param>
        /// <param name="value">The value to set on the field.</param>
        /// <param name="field">As a <see langword="ref"/> parameter, this name code variable must have the same as data member.</param>
        /// <returns>Returns the old value of the property that was replaced in the field.</returns>
        public static T SetPropertyObjectWithParentToField<T>(DataObject obj, DataProperty property, T value, ref T field)
            where T : DataObject
        {
            // The parent links are moved before the field is written, so InvokeSetParent runs
            // while the field still holds the old object.
            SetObjectParent(obj, field, value, property);
            T oldValue = field;
            field = value;
            obj.NotifyValueWritten(property);
            // Only the data context is notified here; no dependency updates or PropertyChanged
            // event are raised.
            if (obj.DataContext != null)
            {
                if (!property.IsHidden)
                {
                    obj.DataContext.NotifySetPropertyValue(obj, property, oldValue, value);
                }
            }

            return oldValue;
        }

        /// <summary>
        /// Returns whether the specified collection has event handlers for the specified event.
        /// </summary>
        /// <typeparam name="T">The CLR type of the specified collection.</typeparam>
        /// <param name="collection">The collection instance.</param>
        /// <param name="collectionChangedEvent">The <see cref="DataEvent"/> instance corresponding to <see cref="DataCollection{T}.CollectionChangedEvent"/>.</param>
        /// <returns>Returns <see langword="true"/> if the collection has event handlers; otherwise returns <see langword="false"/>.</returns>
        public static bool HasCollectionChangedHandlers<T>(T collection, DataEvent collectionChangedEvent)
            where T : DataObject, IDataCollection
        {
            // Returns true when a context, a direct handler, or a collection dependency could
            // observe a change. Callers may skip building change data when this is false.
            return
                collection.DataContext != null ||
                collectionChangedEvent.HasHandler(collection) ||
                collection.HasCollectionDependencies;
        }

        /// <summary>
        /// Returns whether the specified collection has event handlers for the specified event.
        /// </summary>
        /// <typeparam name="T">The CLR type of the specified collection.</typeparam>
        /// <param name="collection">The collection instance.</param>
        /// <param name="collectionChangedEvent">The <see cref="DataEvent"/> instance corresponding to <see cref="DataCollection{T}.CollectionChangedEvent"/>.</param>
        /// <returns>Returns <see langword="true"/> if the collection has event handlers; otherwise returns <see langword="false"/>.</returns>
        public static bool HasCollectionChangedHandlers<T>(DataCollection<T> collection, DataEvent collectionChangedEvent)
        {
            return
                collection.DataContext != null ||
                collectionChangedEvent.HasHandler(collection) || 
                collection.HasCollectionDependencies;
        }

        /// <summary>
        /// Sends a notification of collection creation to event handlers.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> instance that contains the collection.</param>
        /// <param name="property">The property that was assigned a new collection.</param>
        /// <param name="collection">The new collection instance.</param>
        public static void NotifyCollectionCreated(DataObject obj, DataProperty property, IDataCollection collection)
        {
            // Hidden properties send no notifications at all.
            if (!property.IsHidden)
            {
                // BeginRaiseEvent is always paired with EndRaiseEvent in the finally block, even
                // when it returns null or a handler throws.
                DataEventHandler[] eventHandlers = DataEventManager.BeginRaiseEvent(obj);
                try
                {
                    if (obj.DataContext != null)
                        obj.DataContext.NotifyCollectionCreated(obj, property, collection);

                    if (eventHandlers != null)
                        DataEventManager.Raise(eventHandlers, obj, DataObject.CollectionCreatedEvent, new DataCollectionCreatedEventArgs(property, collection));
                }
                finally
                {
                    DataEventManager.EndRaiseEvent(eventHandlers);
                }
            }
        }

        /// <summary>
        /// Prepares a collection instance for notifications and sends one notification.
        /// </summary>
        /// <typeparam name="T">The CLR type of the <see cref="DataObject"/> that is the source of the event.</typeparam>
        /// <param name="collection">The <see cref="DataObject"/> which will be passed to event handlers as the source of the event.</param>
        /// <param name="changedEvent">The <see cref="DataEvent"/> that will be sent to handlers of the event.</param>
        /// <param name="action">The <see cref="DataCollectionChangedAction"/> which describes the type of change that took place.</param>
        /// <param name="oldItem">The <see langword="object"/> or <see langword="array"/> of old <see langword="object"/>s; empty for insert operations.</param>
        /// <param name="oldStartingIndex">The index from which an item was removed; <c>-1</c> for insert operations.</param>
        /// <param name="oldItemArray"><see langword="true"/> if and only if the <paramref name="oldItem"/> parameter is an <see langword="object"/> <see langword="array"/>.</param>
        /// <param name="newItem">The <see langword="object"/> or <see langword="array"/> of new <see langword="object"/>s; empty for remove operations.</param>
        /// <param name="newStartingIndex">The index of the location where items were inserted; <c>-1</c> for remove operations.</param>
        /// <param name="newItemArray"><see langword="true"/> if and only if the <paramref name="newItem"/> parameter is an <see langword="object"/> <see langword="array"/>.</param>
        public static void NotifyCollectionChanged<T>(T collection, DataEvent changedEvent, DataCollectionChangedAction action, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, bool newItemArray)
            where T : DataObject, IDataCollection
        {
            DataProperty ownerProperty = collection.OwnerProperty;
            // Changes to a collection owned by a hidden property are not reported.
            if (ownerProperty != null && ownerProperty.IsHidden) return;

            int dependencyCount;
            // The out value is the number of entries in use in the dependency array, which the
            // update reads up to.
            DataDependency[] dependencies = collection.BeginUpdateDependencies(out dependencyCount);
            DataEventHandler[] eventHandlers = DataEventManager.BeginRaiseEvent(collection);
            try
            {
                if (collection.DataContext != null)
                    collection.DataContext.NotifyCollectionChanged(collection, oldItem, oldStartingIndex, oldItemArray, newItem, newStartingIndex, newItemArray);

                if (dependencies != null)
                    DataDependencyList.UpdateCollectionDependencies(dependencies, dependencyCount, collection, action, oldItem, oldStartingIndex, oldItemArray, newItem, newStartingIndex, newItemArray);

                // The check reads collection.EventHandlers, but the handlers raised are the ones
                // captured by BeginRaiseEvent.
                if (collection.EventHandlers != null)
                {
                    // add emptiness handling for the single object cases
                    var args = new DataCollectionChangedEventArgs(
                        action,
                        oldItem == null
                            ? DataCollectionChangedEventArgs.__EmptyArray
                            : (oldItemArray ? (object[])oldItem : new object[] { oldItem }),
                        oldStartingIndex,
                        newItem == null
                            ? DataCollectionChangedEventArgs.__EmptyArray
                            : (newItemArray ? (object[])newItem : new object[] { newItem }),
                        newStartingIndex
                    );

                    DataEventManager.Raise(eventHandlers, collection, changedEvent, args);
                }
            }
            finally
            {
                // Dependencies are released first and events second, in the order NotifyValueSet
                // uses.
                collection.EndUpdateDependencies(dependencies);
                DataEventManager.EndRaiseEvent(eventHandlers);
            }
        }

        /// <summary>
        /// Sets the metadata capacity.
        /// </summary>
        /// <param name="type">The data type that will receive metadata.</param>
        /// <param name="capacity">The suggested capacity.</param>
        public static void SetMetadataCapacity(DataType type, int capacity)
        {
            type.Metadata.Capacity = capacity;
        }

        /// <summary>
        /// Adds metadata to a data type.
        /// </summary>
        /// <param name="type">The data type that will receive metadata.</param>
        /// <param name="metadata">The data object that should be added.</param>
        public static void AddMetadata(DataType type, DataObject metadata)
        {
            type.Metadata.Add(metadata);
        }

        /// <summary>
        /// Sets the metadata capacity.
        /// </summary>
        /// <param name="member">The data member that will receive metadata.</param>
        /// <param name="capacity">The suggested capacity.</param>
        public static void SetMetadataCapacity(DataMember member, int capacity)
        {
            member.Metadata.Capacity = capacity;
        }

        /// <summary>
        /// Adds metadata to a data type.
        /// </summary>
        /// <param name="member">The data type that will receive metadata.</param>
        /// <param name="metadata">The data object that should be added.</param>
        public static void AddMetadata(DataMember member, DataObject metadata)
        {
            member.Metadata.Add(metadata);
        }

        /// <summary>
        /// Subscribes a handler to an event on a data object.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> instance that is the source of the event.</param>
        /// <param name="evnt">The <see cref="DataEvent"/> instance that is possibly raised by this object.</param>
        /// <param name="handler">A delegate of any type that raises the event.</param>
        public static void Subscribe(DataObject obj, DataEvent evnt, Object handler)
        {
            DataEventManager.Subscribe(obj, evnt, handler);
        }

        /// <summary>
        /// Unsubscribes a particular event handler delegate from all events.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> instance that is the source of the event.</param>
        /// <param name="handler">A delegate of any type that was used with <see cref="DataEvent.Subscribe(DataObject, object)"/> or <see cref="DataEvent.Subscribe(DataCollection, object)"/>.</param>
        public static void Unsubscribe(DataObject obj, Object handler)
        {
            DataEventManager.Unsubscribe(obj, handler);
        }

        /// <summary>
        /// Writes event command handlers from a particular event boject.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> instance that is the source of the event(s).</param>
        public static void WriteEventCommands(DataObject obj, IDataPropertyWriter writer)
        {
            if (obj.EventHandlers != null)
            {
                DataEventManager.WriteCommandValues(obj.EventHandlers, writer);
            }
        }

        /// <summary>
        /// Invokes the specified delegate, firing actions before and after the invocation if there are listeners.
        /// </summary>
        public static void Invoke(DataObject obj, DataAction action, Action handler)
        {
            if (DataActionManager.HasListeners)
            {
                // The shared empty array is passed to every listener for no-argument invocations,
                // so listeners must not modify it.
                var args = _EmptyArgs;
                DataActionManager.NotifyBeginInvoke(obj, action, args);
                // No try/finally here: when the handler throws, NotifyEndInvoke is never called.
                handler();
                DataActionManager.NotifyEndInvoke(obj, action, args);
            }
            else
            {
                handler();
            }
        }

        /// <summary>
        /// Invokes the specified delegate, firing actions before and after the invocation if there are listeners.
        /// This type of invocation includes the first argument passed to an event handler.
        /// </summary>
        public static void Invoke<TArg>(DataObject obj, DataAction action, Action<TArg> handler, TArg arg)
        {
            if (DataActionManager.HasListeners)
            {
                var args = new object[] { arg };
                DataActionManager.NotifyBeginInvoke(obj, action, args);
                handler(arg);
                DataActionManager.NotifyEndInvoke(obj, action, args);
            }
            else
            {
                handler(arg);
            }
        }

        /// <summary>
        /// Invokes the specified delegate, firing actions before and after the invocation if there are listeners.
        /// This type of invocation includes the first arguments passed to an event handler.
        /// </summary>
        public static void Invoke<TArg1, TArg2>(DataObject obj, DataAction action, Action<TArg1, TArg2> handler, TArg1 arg1, TArg2 arg2)
        {
            if (DataActionManager.HasListeners)
            {
                var args = new object[] { arg1, arg2 };
                DataActionManager.NotifyBeginInvoke(obj, action, args);
                handler(arg1, arg2);
                DataActionManager.NotifyEndInvoke(obj, action, args);
            }
            else
            {
                handler(arg1, arg2);
            }
        }

        /// <summary>
        /// Invokes the specified delegate, firing actions before and after the invocation if there are listeners.
        /// This type of invocation includes all the first three arguments passed to an event handler.
        /// </summary>
        public static void Invoke<TArg1, TArg2, TArg3>(DataObject obj, DataAction action, Action<TArg1, TArg2, TArg3> handler, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (DataActionManager.HasListeners)
            {
                var args = new object[] { arg1, arg2, arg3 };
                DataActionManager.NotifyBeginInvoke(obj, action, args);
                handler(arg1, arg2, arg3);
                DataActionManager.NotifyEndInvoke(obj, action, args);
            }
            else
            {
                handler(arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Invokes the specified delegate, firing actions before and after the invocation if there are listeners.
        /// This type of invocation includes all the first four arguments passed to an event handler.
        /// </summary>
        public static void Invoke<TArg1, TArg2, TArg3, TArg4>(DataObject obj, DataAction action, Action<TArg1, TArg2, TArg3, TArg4> handler, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            if (DataActionManager.HasListeners)
            {
                var args = new object[] { arg1, arg2, arg3, arg4 };
                DataActionManager.NotifyBeginInvoke(obj, action, args);
                handler(arg1, arg2, arg3, arg4);
                DataActionManager.NotifyEndInvoke(obj, action, args);
            }
            else
            {
                handler(arg1, arg2, arg3, arg4);
            }
        }

        /// <summary>
        /// Invokes the specified delegate, firing actions before and after the invocation if there are listeners.
        /// </summary>
        public static void InvokeWithArgumentArray(DataObject obj, DataAction action, Action<DataObject, object[]> handler, object[] args)
        {
            if (DataActionManager.HasListeners)
            {
                DataActionManager.NotifyBeginInvoke(obj, action, args);
                handler(obj, args);
                DataActionManager.NotifyEndInvoke(obj, action, args);
            }
            else
            {
                handler(obj, args);
            }
        }

        /// <summary>
        /// Invokes the specified delegate, firing actions before and after the invocation if there are listeners.
        /// </summary>
        public static void InvokeWithArgumentArray(DataObject obj, DataAction action, Action<object[]> handler, object[] args)
        {
            if (DataActionManager.HasListeners)
            {
                DataActionManager.NotifyBeginInvoke(obj, action, args);
                handler(args);
                DataActionManager.NotifyEndInvoke(obj, action, args);
            }
            else
            {
                handler(args);
            }
        }

        /// <summary>
        /// Resets the value of the specified field to the specified default value.
        /// </summary>
        /// <typeparam name="T">The type of the field property being reset.</typeparam>
        /// <param name="obj">The <see cref="DataObject"/> instance on which to reset the property.</param>
        /// <param name="property">The property that is being reset.</param>
        /// <param name="field">The field instance that is being reset.</param>
        public static void Reset<T>(DataProperty property, DataObject obj, ref T field) where T : class
        {
            // A field that is already null does nothing and raises nothing.
            if (field != null)
            {
                T oldVal = field;
                // Reference fields reset to null, even when the property's DefaultValue is not
                // null.
                field = default(T);
                NotifyReset(property, obj, oldVal);
            }
        }

        /// <summary>
        /// Resets the value of the specified field to the specified default value.
        /// </summary>
        /// <typeparam name="T">The type of the field property being reset.</typeparam>
        /// <param name="obj">The <see cref="DataObject"/> instance on which to reset the property.</param>
        /// <param name="property">The property that is being reset.</param>
        /// <param name="field">The field instance that is being reset.</param>
        public static void Reset<T>(DataProperty property, DataObject obj, ref Nullable<T> field) where T : struct
        {
            if (field.HasValue)
            {
                T oldVal = field.Value;
                // The nullable field is cleared to no value. The notification still reports
                // property.DefaultValue as the new value.
                field = default(Nullable<T>);
                NotifyReset(property, obj, oldVal);
            }
        }

        #region ThrowCannotSetCalculatedProperty
        /// <summary>
        /// Throws the exceptions for the specified calculated property name.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <exception cref="System.InvalidOperationException">Cannot set calculated property {PropertyName}.</exception>
        public static void ThrowCannotSetCalculatedProperty(string propertyName)
        {
            throw new InvalidOperationException(SR.CannotSetCalculatedProperty(propertyName));
        }
        #endregion //ThrowCannotSetCalculatedProperty

        #region ThrowCannotSetCollectionProperty
        /// <summary>
        /// Throws the exceptions for the specified read-only data collection property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <exception cref="System.InvalidOperationException">Cannot set collection property {PropertyName}.</exception>
        public static DataObject ThrowCannotSetCollectionProperty(string propertyName)
        {
            throw new InvalidOperationException(SR.CannotSetCollectionProperty(propertyName));
        }
        #endregion //ThrowCannotSetCollectionProperty

        #region ThrowCannotSetParentProperty
        /// <summary>
        /// Throws the exceptions for the specified parent property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <exception cref="System.InvalidOperationException">Cannot set parent property {PropertyName}.</exception>
        public static void ThrowCannotSetParentProperty(string propertyName)
        {
            throw new InvalidOperationException(SR.CannotSetParentProperty(propertyName));
        }
        #endregion //ThrowCannotSetParentProperty

        #region ThrowCannotSetParentPropertyProperty
        /// <summary>
        /// Throws the exceptions for the specified parent property property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <exception cref="System.InvalidOperationException">Cannot set parent property property {PropertyName}.</exception>
        public static void ThrowCannotSetParentPropertyProperty(string propertyName)
        {
            // Unlike the other helpers, this formats a resource string directly with the invariant
            // culture.
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, SR.CannotSetParentPropertyProperty, propertyName));
        }
        #endregion //ThrowCannotSetParentPropertyProperty

        #region ThrowCreateInstanceNotSupported
        /// <summary>
        /// Throws an exception for create instance not supported.
        /// </summary>
        /// <param name="type">One of the extended DataTypes for a DataObject.</param>
        /// <returns>This exception will raise if the DataType has not implemented a CreateInstance Func.</returns>
        /// <exception cref="System.InvalidOperationException">Cannot create instance of type {DataTypeFullName}.</exception>
        public static object ThrowCreateInstanceNotSupported(DataType type)
        {
            // Returns object so the method fits a create-instance delegate, as in DataId's
            // DataTypeInstance; it always throws.
            throw new InvalidOperationException(SR.CreateInstanceNotSupported(type.FullName));
        }
        #endregion //ThrowCreateInstanceNotSupported

        #region ThrowNoSuchProperty
        /// <summary>
        /// Throws the exceptions for no such property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <exception cref="System.InvalidOperationException">Property '' does not exist.</exception>
        public static void ThrowNoSuchProperty(string propertyName)
        {
            throw new InvalidOperationException(SR.PropertyDoesNotExist(propertyName));
        }
        #endregion //ThrowNoSuchProperty

        #region ThrowObjectAlreadyHasAParent
        /// <summary>
        /// Throws the exceptions for object already has parent.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <exception cref="System.InvalidOperationException">Cannot set Object's parent ({PropertyName}) because it already has a parent.</exception>
        public static void ThrowObjectAlreadyHasAParent(string propertyName)
        {
            throw new InvalidOperationException(SR.ObjectAlreadyHasAParent(propertyName));
        }
        #endregion //ThrowObjectAlreadyHasAParent

        #region ThrowObjectDoesNotHaveParentOfExpectedType
        /// <summary>
        /// Throws an exception for Object doesn't have parent type.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Object's parent is not of the expected parent type.</exception>
        public static void ThrowObjectDoesNotHaveParentOfExpectedType()
        {
            throw new InvalidOperationException(SR.ObjectDoesNotHaveParentOfExpectedType);
        }
        #endregion //ThrowObjectDoesNotHaveParentOfExpectedType

        #region ThrowPropertyCannotBeNull
        /// <summary>
        /// Throws an exception if the specified string value is null.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <exception cref="System.InvalidOperationException">The property with the name {PropertyName} cannot be null.</exception>
        public static DataObject ThrowPropertyCannotBeNull(string propertyName)
        {
            throw new InvalidOperationException(SR.PropertyCannotBeNull(propertyName));
        }
        #endregion //ThrowPropertyCannotBeNull

        #endregion // Generated Code Helpers

        #region Misc Methods/Fields

        /// <summary>
        /// A shared zero-length array, so no-argument invocations allocate nothing.
        /// </summary>
        private static readonly object[] _EmptyArgs = new object[0];

        internal static void NotifyReset(DataProperty property, DataObject obj, Object oldValue)
        {
            // When the old value already equals the default, nothing is raised, because the
            // observed value does not change.
            if (!DataObject.EqualValues<object>(property.DefaultValue, oldValue))
            {
                obj.NotifyValueWritten(property);
                NotifyValueSet(obj, property, oldValue, property.DefaultValue, null);
            }
        }

        /// <summary>
        /// Notification order: data context, then dependencies, then the typed CLR callback, then
        /// DataEvent handlers.
        /// </summary>
        internal static void NotifyValueSet<T>(DataObject obj, DataProperty property, T oldValue, T newValue, System.Action<T,T> propertyChanged)
        {
            // A null property is accepted and raises nothing.
            if (property != null && !property.IsHidden)
            {
                int dependencyCount;
                DataDependency[] dependencies = obj.BeginUpdateDependencies(out dependencyCount);
                DataEventHandler[] eventHandlers = DataEventManager.BeginRaiseEvent(obj);
                try
                {
                    if (obj.DataContext != null)
                        obj.DataContext.NotifySetPropertyValue(obj, property, oldValue, newValue);

                    if (dependencies != null)
                        DataDependencyManager.UpdateDependencies(dependencies, dependencyCount, property.Name);

                    if (propertyChanged != null)
                        propertyChanged.Invoke(oldValue, newValue);

                    if (eventHandlers != null)
                        DataEventManager.Raise(eventHandlers, obj, DataObject.PropertyChangedEvent, new DataPropertyChangedEventArgs(property, oldValue, newValue));
                }
                finally
                {
                    DataEventManager.EndRaiseEvent(eventHandlers);
                    // Here events end before dependencies, the reverse of NotifyCollectionChanged.
                    DataDependencyManager.EndUpdateDependencies(dependencies);
                }
            }
        }

        internal static void NotifyCalculatedValueSet<TObject, TValue>(DataObject obj, DataPropertyExpression<TObject, TValue> expression)
            where TObject : DataObject
        {
            int dependencyCount;
            DataDependency[] dependencies = obj.BeginUpdateDependencies(out dependencyCount);
            DataEventHandler[] eventHandlers = DataEventManager.BeginRaiseEvent(obj);
            try
            {
                if (dependencies != null)
                    DataDependencyManager.UpdateDependencies(dependencies, dependencyCount, expression.Property.Name);

                if (eventHandlers != null)
                    DataEventManager.Raise(eventHandlers, obj, DataObject.PropertyChangedEvent, new DataPropertyChangedEventArgs(expression.Property, expression.LastValue, expression.EvaluateObject));
            }
            finally
            {
                DataEventManager.EndRaiseEvent(eventHandlers);
                DataDependencyManager.EndUpdateDependencies(dependencies);
            }
        }

        internal static void SetObjectParent(DataObject parent, DataObject oldValue, DataObject newValue, DataProperty property)
        {
            // The old child is detached before the new child is attached, so replacing a child
            // with itself detaches it and then attaches it again.
            if (oldValue != null)
                oldValue.InvokeUnsetParent(parent);
            if (newValue != null)
                newValue.InvokeSetParent(parent, property);
        }
        #endregion // Misc Methods/Fields
    }
}
