namespace Synetors.Models.Data
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a collection of Proxy objects.
    /// </summary>
    /// <typeparam name="T">The collection type that the Proxy wraps.</typeparam>
    [SuppressMessage("Microsoft.Design", "CA1039:ListsAreStronglyTyped", Justification = "We don't know the type of the items.")]
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "The type parameter T is the type of the collection, not of the items")]
    [SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers", Justification = "We don't know the type of the items.")]
    public class DataProxyCollection<T> : DataObjectProxy<T>, IDataCollection where T : IList
    {
        #region Properties

        /// <summary>Identifies the <see cref="CollectionChanged"/> event.</summary>
        /// <remarks>
        /// <para>This property returns a reference to a <see cref="DataEvent"/> instance describing the event. You can use this
        /// reference in many of the methods on <see cref="DataObject"/>.</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = "Models code generation convention")]
        public static readonly DataEvent CollectionChangedEvent = DataEvent.Create<DataCollectionChangedEventArgs>(DataObject.DataTypeInstance, "CollectionChanged");

        #endregion Properties

        #region Fields

        /// <summary>
        /// One-entry cache of the last runtime type looked up, so converting a list of same-typed
        /// items resolves the data type once.
        /// </summary>
        private DataType _dataTypeCache;
        private Type _typeCache;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProxyCollection&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="list">List.</param>
        /// <param name="type">Type.</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        public DataProxyCollection(T list, DataProxyType type, bool newValue)
            : base(type, list, newValue)
        {
        }

        #endregion //Constructors
        #region Public static properties

        /// <summary>
        /// Gets the type of item.
        /// </summary>
        /// <value>The type of item.</value>
        public DataType ItemType
        {
            get { return this.GetDataType().ItemType; }
        }

        #endregion //Public static properties
        #region Public Instance Properties

        #region IList

        /// <summary>
        /// Gets the capacity.
        /// </summary>
        /// <value>The capacity.</value>
        public int Capacity
        {
            // Reports the current item count; the setter ignores the value, so capacity cannot be
            // reserved through the proxy.
            get { return this.Target.Count; }
            set { }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return this.Target.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is fixed size.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is fixed size; otherwise, <c>false</c>.
        /// </value>
        public bool IsFixedSize
        {
            get { return this.Target.IsFixedSize; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnly
        {
            get { return this.Target.IsReadOnly; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is synchronized.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is synchronized; otherwise, <c>false</c>.
        /// </value>
        public bool IsSynchronized
        {
            get { return this.Target.IsSynchronized; }
        }

        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        /// <value>The item at the specified index.</value>
        /// <returns></returns>
        public object this[int index]
        {
            get
            {
                // Items are stored unwrapped in the target list and wrapped again on every read.
                return this.FromRealObject(this.Target[index]);
            }
            set
            {
                // Without subscribers the old value is not needed, so the write skips the
                // comparison and always marks the proxy modified.
                if (!this.HasCollectionChanged)
                {
                    this.Target[index] = DataProxyCollection<T>.ToRealObject(value);
                    this.MarkModified();
                    return;
                }

                object oldValue = this.Target[index];
                object newValue = DataProxyCollection<T>.ToRealObject(value);
                // Reference comparison: equal boxed values that are separate boxes still count as
                // a replacement and raise the event.
                if (oldValue != newValue)
                {
                    this.Target[index] = newValue;
                    // The event carries the caller's value, possibly a proxy, as the new item,
                    // while the old item is the raw stored object.
                    this.NotifyCollectionChanged(DataCollectionChangedAction.Replace, oldValue, index, false, value, index, false);
                    this.MarkModified();
                }
            }
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="value">The item.</param>
        public int Add(object value)
        {
            // The index is taken before the insert, so the return value is the position the new
            // item was put at.
            int index = this.Count;
            this.Insert(this.Count, value);
            return index;
        }

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="items">The items.</param>
        public void AddRange(object[] items)
        {
            InsertRange(Count, items);
        }

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="items">The items.</param>
        public void AddRange(System.Collections.IEnumerable items)
        {
            InsertRange(Count, items);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            if (!this.HasCollectionChanged)
            {
                this.Target.Clear();
            }
            else
            {
                // The items are copied before clearing because after Clear there is nothing left
                // to report as removed.
                object[] removedItems = ToArray();
                this.Target.Clear();
                this.NotifyCollectionChanged(DataCollectionChangedAction.Clear, removedItems, 0, true, null, 0, true);
            }
            this.MarkModified();
        }

        /// <summary>
        /// Determines whether this instance contains the condition specified
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns>
        /// 	<c>true</c> if [contains] [the specified condition]; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(Func<object, bool> condition)
        {
            int i = 0;
            while (i < this.Target.Count)
            {
                // this[i] already wraps the item, so the condition sees the proxy form.
                object item = this[i];
                if (condition.Invoke(item))
                    return true;
                ++i;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the collection contains the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the collection contains the specified value; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(object value)
        {
            return this.Target.Contains(DataProxyCollection<T>.ToRealObject(value));
        }

        /// <summary>
        /// Determines whether the collection contains the range of items.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="items">The items.</param>
        /// <returns>
        /// 	<c>true</c> if the collection contains the range of items; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsRange(int index, object[] items)
        {
            // Items are compared after unwrapping, so a proxy and its target match. An empty items
            // array returns true for any index.
            var comparer = EqualityComparer<object>.Default;
            for (int i = 0; i < items.Length; ++i)
            {
                if (index + i >= this.Target.Count)
                    return false;
                // Running past the end of the list returns false instead of throwing.
                if (!comparer.Equals(DataProxyCollection<T>.ToRealObject(items[i]), this.Target[index + i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="index">The index.</param>
        public void CopyTo(System.Array array, int index)
        {
            int i = 0;
            while (i < this.Target.Count)
            {
                array.SetValue(this.FromRealObject(this.Target[i]), index + i);
                ++i;
            }
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        /// <param name="count">The count.</param>
        public new void CopyTo(int index, object[] array, int arrayIndex, int count)
        {
            // index and count are not checked; going past the end of the target throws from the
            // underlying list.
            for (int i = index; i < index + count; ++i)
            {
                array[arrayIndex++] = this.FromRealObject(this.Target[i]);
            }
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(object[] array, int arrayIndex)
        {
            int count = this.Count;
            for (int i = 0; i < count; ++i)
            {
                array[arrayIndex++] = this.FromRealObject(this.Target[i]);
            }
        }

        /// <summary>
        /// Copies to the specified specified collection.
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="clear"></param>
        public void CopyTo(IDataCollection collection, bool clear)
        {
            if (clear)
                collection.Clear();
            // Items are added in proxy form; the target collection is expected to unwrap them as
            // this class does.
            collection.AddRange(this);
        }

        /// <summary>
        /// Determines whether the collection contains the exact same items in order.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns>
        /// 	<c>true</c> if [contains] [the specified items]; otherwise, <c>false</c>.
        /// </returns>
        public bool EqualItems(object[] items)
        {
            // A count mismatch fails early, so the loop below never indexes past either array.
            if (this.Count != items.Length)
                return false;

            var comparer = EqualityComparer<object>.Default;

            for (int i = 0; i < this.Count; ++i)
            {
                if (!comparer.Equals(DataProxyCollection<T>.ToRealObject(items[i]), this.Target[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the specified item.
        /// </summary>
        /// <typeparam name="TFind">The type of the find.</typeparam>
        /// <returns></returns>
        public TFind Find<TFind>() where TFind : class
        {
            for (int i = 0; i < this.Count; ++i)
            {
                // The indexer already returns proxies, as in Contains(Func).
                object value = this[i];
                TFind obj = value as TFind;
                if (obj != null)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Finds the specified condition.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns></returns>
        public object Find(Func<object, bool> condition)
        {
            for (int i = 0; i < this.Count; ++i)
            {
                object value = this[i];
                if (condition.Invoke(value))
                    return value;
            }

            return null;
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        public new IEnumerator GetEnumerator()
        {
            // The enumerator wraps items lazily on Current; changing the list while enumerating
            // follows the underlying list's enumerator.
            return new ProxyEnumerator(this, this.Target.GetEnumerator());
        }

        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public int IndexOf(object value)
        {
            return this.Target.IndexOf(DataProxyCollection<T>.ToRealObject(value));
        }

        /// <summary>
        /// Inserts at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void Insert(int index, object value)
        {
            // The raw target is stored, while the event reports the value exactly as passed in.
            var obj = DataProxyCollection<T>.ToRealObject(value);
            this.Target.Insert(index, obj);
            if (this.HasCollectionChanged)
                this.NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, value, index, false);
            this.MarkModified();
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="value">The item.</param>
        void IList.Remove(object value)
        {
            // Explicit IList.Remove discards the bool result of the public Remove.
            this.Remove(value);
        }

        /// <summary>
        /// Inserts the range.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="items">The items.</param>
        public void InsertRange(int index, object[] items)
        {
            // Items go in at consecutive positions, so order is kept: inserting [a, b] at 2 puts a
            // at 2 and b at 3.
            for (int i = 0; i < items.Length; ++i)
            {
                this.Target.Insert(index + i, DataProxyCollection<T>.ToRealObject(items[i]));
            }

            if (this.HasCollectionChanged)
                this.NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, items, index, true);
            this.MarkModified();
        }

        /// <summary>
        /// Inserts the range.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="items">The items.</param>
        public void InsertRange(int index, System.Collections.IEnumerable items)
        {
            // Inserted items are collected only when someone listens, so an ordinary insert
            // allocates no extra list.
            List<object> toInsert = null;
            if (this.HasCollectionChanged)
                toInsert = new List<object>();
            int i = index;
            foreach (object value in items)
            {
                this.Target.Insert(i, DataProxyCollection<T>.ToRealObject(value));
                ++i;
                if (toInsert != null)
                    toInsert.Add(value);
            }
            // The single Add event covers the whole run starting at index; an empty enumerable
            // still raises it with an empty array.
            if (this.HasCollectionChanged && toInsert != null)
                this.NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, toInsert.ToArray(), index, true);
            this.MarkModified();
        }

        /// <summary>
        /// Moves to the specified specified collection.
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="clear"></param>
        public void MoveTo(IDataCollection collection, bool clear)
        {
            if (clear)
                collection.Clear();
            // The items are taken out and the list cleared before the destination receives them.
            // With clear set and the same collection as destination, the items are lost.
            object[] items = ClearReturningItems();
            collection.AddRange(items);
        }

        /// <summary>
        /// Removes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#", Justification = "The name 'value' is used in the add, so it is kept here to maintain consistency.")]
        public bool Remove(object value)
        {
            var realValue = DataProxyCollection<T>.ToRealObject(value);
            int index;
            // Only the first matching occurrence is removed.
            index = this.Target.IndexOf(realValue);
            if (index != -1)
            {
                Target.RemoveAt(index);
                if (this.HasCollectionChanged)
                    this.NotifyCollectionChanged(DataCollectionChangedAction.Remove, value, index, false, null, 0, false);
                this.MarkModified();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the at.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveAt(int index)
        {
            // The event reports the raw stored item, while Remove reports the value the caller
            // passed. The item is captured only when someone listens.
            object removed = this.HasCollectionChanged ? this.Target[index] : null;
            this.Target.RemoveAt(index);
            if (this.HasCollectionChanged)
                this.NotifyCollectionChanged(DataCollectionChangedAction.Remove, removed, index, false, null, 0, false);
            this.MarkModified();
        }

        /// <summary>
        /// Removes the range.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        public void RemoveRange(int index, int count)
        {
            object[] items = null;
            if (this.HasCollectionChanged)
            {
                // The removed items are captured before removal, in proxy form, for the event.
                items = new object[count];
                for (int i = 0; i < count; ++i)
                {
                    items[i] = this.FromRealObject(this.Target[index + i]);
                }
            }

            // Removing from the end backwards keeps the lower indices valid: for index 2 and count
            // 3, positions 4, 3 and 2 are removed.
            for (int i = index + count - 1; i >= index; --i)
            {
                this.Target.RemoveAt(i);
            }

            if (this.HasCollectionChanged)
                NotifyCollectionChanged(DataCollectionChangedAction.Remove, items, index, true, null, 0, false);
            MarkModified();
        }

        /// <summary>
        /// Removes the range.
        /// </summary>
        /// <param name="items">The items.</param>
        public void RemoveRange(object[] items)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                this.Remove(items[i]);
            }
        }

        /// <summary>
        /// Removes the range.
        /// </summary>
        /// <param name="items">The items.</param>
        public void RemoveRange(System.Collections.IEnumerable items)
        {
            foreach (object item in items)
            {
                this.Remove(item);
            }
        }

        /// <summary>
        /// Returns the items from the collection as an array.
        /// </summary>
        /// <returns>A System.Object[] containing the items in the collection.</returns>
        public object[] ToArray()
        {
            var result = new object[this.Target.Count];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = this.FromRealObject(this.Target[i]);
            }
            return result;
        }

        /// <summary>
        /// Tries to remove.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>True, if the item was removed, otherwise false.</returns>
        public bool TryRemove(object item)
        {
            var realValue = DataProxyCollection<T>.ToRealObject(item);
            int index;
            index = this.Target.IndexOf(realValue);
            if (index == -1)
                return false;

            this.RemoveAt(index);
            return true;
        }

        #region IEnumerable

        /// <summary>
        /// Gets the sync root.
        /// </summary>
        /// <value>The sync root.</value>
        /// <returns></returns>
        public object SyncRoot
        {
            get { return this.Target.SyncRoot; }
        }

        #endregion IEnumerable

        #region IDataCollection

        /// <summary>
        /// Gets the owner object.
        /// </summary>
        /// <value>The owner object.</value>
        public DataObject OwnerObject
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the name of the owner property.
        /// </summary>
        /// <value>The name of the owner property.</value>
        public DataProperty OwnerProperty
        {
            get { return null; }
        }

        #endregion IDataCollection
        #endregion // IList

        #endregion // Public Instance Properties

        #region Private Properties

        /// <summary>
        /// Asks the event storage on every call; mutators use it to skip building event data when
        /// nobody is subscribed.
        /// </summary>
        private bool HasCollectionChanged
        {
            get { return DataObjectImpl.HasCollectionChangedHandlers(this, DataProxyCollection<T>.CollectionChangedEvent); }
        }

        #endregion //Private Properties
        #region Events

        #region CollectionChanged

        /// <summary>Occurs when the collection changes.</summary>
        public new event EventHandler<DataCollectionChangedEventArgs> CollectionChanged
        {
            add
            {
                DataObjectImpl.Subscribe(this, DataProxyCollection<T>.CollectionChangedEvent, value);
            }
            remove
            {
                DataObjectImpl.Unsubscribe(this, value);
            }
        }

        #endregion CollectionChanged

        #endregion

        #region Methods

        #region Private Methods

        /// <summary>
        /// Unwraps proxies so the target list only ever holds plain objects, keeping IndexOf and
        /// Contains on the target consistent.
        /// </summary>
        private static object ToRealObject(object value)
        {
            if (value == null)
                return null;

            var proxy = value as IDataProxy;
            if (proxy != null)
                return proxy.TargetObject;

            return value;
        }

        #region ToArray()
        /// <summary>
        /// Same steps as Clear, except the snapshot is returned to the caller.
        /// </summary>
        private object[] ClearReturningItems()
        {
            object[] result = ToArray();

            this.Target.Clear();
            if (this.HasCollectionChanged)
                NotifyCollectionChanged(DataCollectionChangedAction.Clear, result, 0, true, null, 0, false);
            this.MarkModified();

            return result;
        }

        #endregion

        /// <summary>
        /// A proxy stored in the target list breaks the rule that items are kept unwrapped, so it
        /// is rejected. The cast assumes proxies derive from DataObject.
        /// </summary>
        private object FromRealObject(object value)
        {
            if (value == null)
                return null;
            if (value is IDataProxy)
                throw new ArgumentException(SR.UnexpectedProxyInProxyCollection(((DataObject)value).GetDataType().FullName));
            var valueType = value.GetType();
            var valueDataType = this.GetValueDataType(valueType);
            // Only composite proxy types are wrapped; primitives, enums and non-proxy types are
            // returned as they are.
            if (valueDataType.IsProxy &&
                (valueDataType.Kind == DataTypeKind.CompositeType))
            {
                return DataProxyMapper.GetProxy(value);
            }

            return value;
        }

        private DataType GetValueDataType(Type type)
        {
            // The cache is replaced only when the type changes, so alternating item types look up
            // the catalog on every item.
            if (this._typeCache != type)
            {
                this._dataTypeCache = DataTypeCatalog.GetDataType(type, true);
                this._typeCache = type;
            }
            return this._dataTypeCache;
        }

        private void NotifyCollectionChanged(DataCollectionChangedAction action, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, bool newItemArray)
        {
            DataObjectImpl.NotifyCollectionChanged(this, CollectionChangedEvent, action, oldItem, oldStartingIndex, oldItemArray, newItem, newStartingIndex, newItemArray);
        }
        #region ProxyEnumerator
        /// <summary>
        /// Adapts the raw enumerator of the target, wrapping each item on read.
        /// </summary>
        private class ProxyEnumerator : IEnumerator<object>
        {
            private readonly DataProxyCollection<T> _collection;
            private readonly IEnumerator _enumerator;

            public ProxyEnumerator(DataProxyCollection<T> collection, IEnumerator enumerator)
            {
                _collection = collection;
                _enumerator = enumerator;
            }

            #region IEnumerator<object> Members

            public object Current
            {
                get
                {
                    return _collection.FromRealObject(_enumerator.Current);
                }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
            }

            #endregion
        }

        #endregion

        #endregion //Private Methods

        #endregion // Methods

    }

}
