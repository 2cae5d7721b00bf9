using System; 
using System.Collections;
using System.Collections.Generic; 
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Synetors.Models.Data
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")] 
    public class DataCollection<T> : DataObject, System.Collections.Generic.IList<T>, INotifyDataCollectionDependency, IDataCollection, INotifyDataCollectionChanged, System.Collections.IList
    { 
        #region Fields 
        
        private readonly System.Collections.Generic.List<T> _list;
        
        private readonly DataObject _ownerObject;
        
        private readonly DataProperty _ownerProperty; 
        
        public static readonly DataType DataTypeInstance;

        public static readonly DataEvent CollectionChangedEvent;

        #endregion //Fields

        #region Constructors 
        
        /// <summary>
        /// Static constructor. 
        /// </summary>
        static DataCollection() 
        {
            DataTypeInstance = new DataCollectionType("Synetors.Models.Data", 
                                                      "DataCollection", 
                                                      DataTypeKind.System,
                                                      typeof(DataCollection<T>),
                                                      typeof(DataObject),
                                                      new Type[] { typeof(T) },
                                                      t => { return new DataCollection<T>(); },
                                                      DataCollection<T>.LoadTypeMembers,
                    null);
            CollectionChangedEvent = DataEvent.Create<DataCollectionChangedEventArgs>(DataTypeInstance, "CollectionChanged"); 
        }

        public DataCollection()
        {
            this._list = new System.Collections.Generic.List<T>(0);
        }

        public DataCollection(int capacity)
        {
            this._list = new System.Collections.Generic.List<T>(capacity);
        }

        public DataCollection(T[] items) 
            : this(items, items.Length)
        {
        }
        
        public DataCollection(T[] items, int capacity)
        {
            this._list = new System.Collections.Generic.List<T>(capacity);
            this.AddRange(items);
        }

        public DataCollection(DataObject ownerObject, DataProperty ownerProperty)
            : this(ownerObject, ownerProperty, 0)
        {
        }

        public DataCollection(DataObject ownerObject, DataProperty ownerProperty, int capacity)
        {
            this._list = new System.Collections.Generic.List<T>(capacity);
            this._ownerObject = ownerObject;
            this._ownerProperty = ownerProperty;
        }

        #endregion //Constructors
        
        #region Properties

        public DataType ItemType
        {
            get 
            {
                return this.GetDataType().ItemType; 
            }
        }

        public int Capacity
        {
            get 
            {
                return this._list.Capacity; 
            }
            set 
            {
                this._list.Capacity = value; 
            } 
        }

        public int Count
        {
            get 
            {
                return this._list.Count; 
            }
        }

        public bool IsEmpty
        {
            get 
            {
                return this.Count == 0; 
            }
        }
        
        public bool IsFixedSize
        {
            get 
            {
                return false; 
            }
        }
        
        public bool IsReadOnly
        {
            get 
            {
                return false; 
            }
        }

        public bool IsSynchronized
        {
            get 
            {
                return false; 
            }
        }

        public DataObject OwnerObject
        {
            get
            {
                return this._ownerObject;
            }
        }

        public DataProperty OwnerProperty
        {
            get
            {
                return this._ownerProperty;
            }
        }

        public object SyncRoot
        {
            get 
            {
                return this;
            }
        }

        private bool HasCollectionChanged
        {
            get 
            {
                return DataObjectImpl.HasCollectionChangedHandlers<T>(this, DataCollection<T>.CollectionChangedEvent);
            } 
        }

        #endregion //Properties
        
        #region Indexers

        public T this[int index]
        {
            get 
            {
                return this._list[index]; 
            }
            set 
            {
                if(!this.HasCollectionChanged)
                {
                    this.RemoveItemParent(this._list[index]);
                    this.SetItemParent(value);
                    this._list[index] = value; 
                    return;
                }
                
                var oldItem = this._list[index];

                this.RemoveItemParent(oldItem);
                this.SetItemParent(value);
                this._list[index] = value;
                NotifyCollectionChanged(DataCollectionChangedAction.Replace, oldItem, index, false, value, index, false);
            }
        }

        object System.Collections.IList.this[int index]
        {
            get 
            {
                return this._list[index]; 
            }
            set 
            {
                this[index] = (T)value; 
            }
        }

        #endregion //Indexers 
        
        #region Methods
        #region Public

        public void AddRange(T[] items) 
        {
            this.InsertRange(this.Count, items); 
        }
        
        public void AddRange(T[] items, int itemsIndex) 
        {
            this.InsertRange(this.Count, items, itemsIndex); 
        }
                
        public void AddRange(System.Collections.Generic.IEnumerable<T> items) 
        {
            this.InsertRange(this.Count, items);
        }

        public bool Contains(Func<T, bool> condition)
        {
            for (var i = 0; i < this._list.Count; i++)
            {
                if (condition(this[i]))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Contains<TItem>(Func<TItem, bool> condition)
            where TItem : class, T
        {
            for (var i = 0; i < this._list.Count; i++)
            {
                var item = this[i] as TItem;

                if (item != null && condition(item))
                {
                    return true;
                }
            }
            return false;
        }
        
        public bool ContainsRange(int index, T[] items)
        {
            var comparer = EqualityComparer<T>.Default;

            for (var i = 0; i < items.Length; i++)
            {
                if (index + i >= this._list.Count)
                {
                    return false;
                }
                if (!comparer.Equals(this._list[index + i], items[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public void CopyTo (DataCollection<T> collection, bool clear)
        {
            if (clear)
            {
                collection.Clear();
            } 

            for (var i = 0; i < this.Count; i++) 
            {
                collection.Add(this[i]);
            }
        }

        public bool EqualItems (T[] items)
        {
            if (this.Count != items.Length) 
            {
                return false;
            }

            var comparer = EqualityComparer<T>.Default; 

            for (var i = 0; i < this.Count; i++)
            {
                if (!comparer.Equals(items[i], this[i]))
                {
                    return false;
                } 
            }

            return true; 
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This method is to find an object with an specific type, it doesn't have sense without a type.")]
        public TFind Find<TFind>() where TFind : T
        {
            for (var i = 0; i < this.Count; i++)
            {
                if (this[i] is TFind)
                {
                    return (TFind)this[i]; 
                }
            }
            return default(TFind); 
        }

        public TFind Find<TFind>(Func<TFind, bool> condition) where TFind : T
        {
            for (var i = 0; i < this.Count; i++)
            {
                T item = this[i];

                if (item is TFind) 
                { 
                    var itemOfT = (TFind)item;
                    
                    if (condition(itemOfT)) 
                    { 
                        return itemOfT; 
                    }
                } 
            }

            return default(TFind); 
        }

        public T Find(Func<T, bool> condition)
        {
            for (var i = 0; i < this.Count; i++)
            {
                var item = this[i];

                if (condition(item))
                {
                    return item;
                }
            }

            return default(T);
        }

        public void ForEach(System.Action<T> action)
        {
            this._list.ForEach(action);
        }

        public void InsertRange(int index, T[] items, int itemsIndex) 
        {
            if (itemsIndex != 0) 
            { 
                var newItems = new T[items.Length - itemsIndex];
                System.Array.Copy(items, itemsIndex, newItems, 0, newItems.Length); 
                items = newItems;
            }

            this._list.InsertRange(index, items);
            this.SetItemParents(items);

            if (HasCollectionChanged) 
            {
                var newItems = new object[items.Length]; 
                System.Array.Copy(items, newItems, items.Length);
                NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, newItems, index, true); 
            }
        }
                
        public void InsertRange(int index, System.Collections.Generic.IEnumerable<T> items)
        {
            List<T> itemsList = items.ToList();
            this.SetItemParents(itemsList);
            this._list.InsertRange(index, itemsList); 
            
            if (HasCollectionChanged) 
            {
                var newItems = new object[itemsList.Count]; 
                for (var i = 0; i < newItems.Length; i++)
                {
                    newItems[i] = itemsList[i];
                }
                NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, newItems, index, true); 
            }
        }

        public void MoveTo (IDataCollection collection, bool clear)
        {
            if (clear)
            {
                collection.Clear();
            } 

            var items = this.ClearReturningItems(); 

            collection.AddRange(items); 
        }
        
        public T RemoveFirst(Func<T, bool> condition)
        {
            for (var i = 0; i < this._list.Count; i++)
            {
                if (condition(this._list[i]))
                {
                    var item = this._list[i]; 
                    this.RemoveAt(i);
                    return item; 
                }
            } 
            return default(T); 
        }
        
        public void RemoveRange(T[] items)
        {
            var listFromIndex = 0; 
            var fromIndexInList = 0; 
            var notifyCount = 0; 
            
            for (var i = 0; i < items.Length; i++)
            {
                var item = items[i];
                var index = this._list.IndexOf(item);

                if (index != -1)
                {
                    this.RemoveItemParent(item); 
                    this._list.RemoveAt(index); 
                    
                    if (HasCollectionChanged) 
                    {
                        if (notifyCount == 0)
                        {
                            listFromIndex = i; 
                            fromIndexInList = index;
                            notifyCount = 1;
                        } 
                        else if (index != fromIndexInList || i != listFromIndex + notifyCount)
                        {
                            NotifyRemoveItems(items, listFromIndex, notifyCount, fromIndexInList);
                            listFromIndex = i;
                            fromIndexInList = index;
                            notifyCount = 1;
                        }
                        else
                        { 
                            notifyCount++;
                        }
                    } 
                } 
            }

            if (notifyCount > 0) 
            {
                NotifyRemoveItems(items, listFromIndex, notifyCount, fromIndexInList);
            } 
        }

        public void RemoveRange(System.Collections.Generic.IEnumerable<T> items)
        {
            int fromIndex = 0; 
            List<object> itemsList = null; 

            if (HasCollectionChanged) 
            {
                itemsList = new List<object>(); 
            }

            int index;

            foreach (var item in items) 
            {
                index = this._list.IndexOf(item); 

                if (index != -1) 
                {
                    this.RemoveItemParent(item); 
                    this._list.RemoveAt(index); 

                    if (itemsList != null) 
                    {
                        if (itemsList.Count == 0)
                        {
                            fromIndex = index; 
                            itemsList.Add(item); 
                        }
                        else if (index != fromIndex)
                        {
                            this.NotifyCollectionChanged(DataCollectionChangedAction.Remove, itemsList.ToArray(), fromIndex, true, null, 0, false); 
                            itemsList.Clear(); 
                            itemsList.Add(item);
                            fromIndex = index; 
                        } 
                        else 
                        { 
                            itemsList.Add(item);
                        } 
                    }
                }
            }

            if (itemsList != null && itemsList.Count > 0)
            { 
                NotifyCollectionChanged(DataCollectionChangedAction.Remove, itemsList.ToArray(), fromIndex, true, null, 0, false);
            } 
        }

        public void RemoveWhere(Func<T, bool> condition)
        {
            var i = 0; 
            while (i < this._list.Count)
            {
                if (condition(this._list[i]))
                {
                    this.RemoveAt(i); 
                }
                else
                { 
                    i++; 
                }
            }
        }

        public void ReplaceWith(DataCollection<T> newCollection)
        {
            this.Clear();

            if (newCollection != null)
            {
                this.AddRange(newCollection);
            }
        }

        public void Sort(Comparison<T> comparison) 
        {
            if (!HasCollectionChanged)
            {
                this._list.Sort(comparison);
                return;
            }
            
            // clone array of items
            var list = new T[this._list.Count];
            this._list.CopyTo(list);
            
            this.Clear();

            // sort list
            Array.Sort(list, comparison);
            
            this.AddRange(list);
        }

        public T[] ToArray()
        {
            var retVal = new T[this.Count];

            for (int i = 0; i < this.Count; i++)
            {
                retVal[i] = this[i];
            }

            return retVal;
        }

        public Array ToArray(Type type) 
        {
            var array = Array.CreateInstance(type, this._list.Count);

            for (var i = 0; i < this._list.Count; i++) 
            {
                array.SetValue(this._list[i], i);
            }
            
            return array;
        }

        public override string ToString()
        {
            return "DataCollection<" + typeof(T).Name + ">"; 
        }

        public IEnumerable<T> Where(Func<T, bool> condition)
        { 
            int i = 0;
            while (i < this._list.Count) 
            {
                T item = this._list[i]; 
                if (condition(item)) 
                { 
                    yield return item;
                } 
                i++;
            }
        }

        #endregion //Public

        #endregion //Methods
        
        #region ICollection<T> members

        public void CopyTo(System.Array array, int arrayIndex)
        {
            for (var i = 0; i < this.Count; i++)
            {
                array.SetValue(this[i], i + arrayIndex);
            }
        }

        public void Add(T item)
        {
            this.SetItemParent(item);
            this._list.Add(item);

            if (HasCollectionChanged)
            {
                NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, item, this._list.Count - 1, false);
            }
        }

        public void Clear()
        {
            if (!this.HasCollectionChanged)
            {
                this.RemoveItemParents(0, this._list.Count);
                this._list.Clear();
                return;
            }

            this.ClearReturningItems();
        }

        public bool Contains(T item)
        {
            return this._list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this._list.CopyTo(array, arrayIndex);
        }

        public void CopyTo(int index, object[] array, int arrayIndex, int count)
        {
            if (index + count > this.Count)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentException();
            }
            if (arrayIndex + count > array.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            for (var i = index; i < index + count; i++)
            {
                array[arrayIndex++] = this[i];
            }
        }

        public bool Remove(T item)
        {
            var index = this._list.IndexOf(item);
            if (index == -1)
            {
                return false;
            }

            this.RemoveItemParent(item);
            this._list.RemoveAt(index);

            if (HasCollectionChanged)
            {
                NotifyCollectionChanged(DataCollectionChangedAction.Remove, item, index, false, null, 0, false);
            }

            return true;
        }

        public void RemoveRange(int index, int count)
        {
            if (!this.HasCollectionChanged)
            {
                this.RemoveItemParents(index, count);
                this._list.RemoveRange(index, count);
                return;
            }

            var items = new object[count];
            for (var i = 0; i < count; i++)
            {
                items[i] = this._list[index + i];
                this.RemoveItemParent(items[i]);
            }

            this._list.RemoveRange(index, count);

            NotifyCollectionChanged(DataCollectionChangedAction.Remove, items, index, true, null, 0, false);
        }

        public bool TryRemove(T item)
        {
            var index = this._list.IndexOf(item);
            if (index == -1)
            {
                return false;
            }

            this.RemoveItemParent(item);
            this._list.RemoveAt(index);

            if (HasCollectionChanged)
            {
                NotifyCollectionChanged(DataCollectionChangedAction.Remove, item, index, false, null, 0, false);
            }

            return true;
        }

        void System.Collections.ICollection.CopyTo(System.Array array, int arrayIndex)
        {
            ((System.Collections.ICollection)this._list).CopyTo(array, arrayIndex); 
        }

        void IDataCollection.AddRange(object[] items)
        {
            ((IDataCollection)this).InsertRange(this.Count, items); 
        }

        void IDataCollection.AddRange(System.Collections.IEnumerable items)
        {
            ((IDataCollection)this).InsertRange(this.Count, items);
        }
        
        bool IDataCollection.Contains(Func<object, bool> condition) 
        {
            for (var i = 0; i < this._list.Count; i++) 
            {
                if (condition(this[i])) 
                {
                    return true;
                }
            }
            return false;
        }
        
        bool IDataCollection.ContainsRange(int index, object[] items) 
        {
            var comparer = EqualityComparer<T>.Default; 

            for (int i = 0; i < items.Length; i++)
            {
                if (index + i >= this._list.Count)
                {
                    return false;
                }
                if (!comparer.Equals(this._list[index + i], (T)items[i]))
                { 
                    return false; 
                }
            } 

            return true;
        }
        
        void IDataCollection.CopyTo(IDataCollection collection, bool clear)
        {

            if (clear)
            {
                collection.Clear();
            }

            collection.AddRange(this);

        }

        bool IDataCollection.EqualItems(object[] items) 
        {
            if (this.Count != items.Length)
            {
                return false;
            }

            var comparer = EqualityComparer<T>.Default;

            for (var i = 0; i < this.Count; i++)
            {
                if (!comparer.Equals((T)items[i], this[i]))
                {
                    return false;
                }
            }
            
            return true; 
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This method is to find an object with an specific type, it doesn't have sense without a type.")]
        TFind IDataCollection.Find<TFind>()
        {
            for (var i = 0; i < this.Count; i++) 
            {
                var item = this[i] as TFind; 

                if (item != null) 
                { 
                    return item; 
                }
            }
            
            return default(TFind);
        }

        object IDataCollection.Find(System.Func<object, bool> cond)
        {
            for (var i = 0; i < this.Count; i++)
            {
                var item = this[i];

                if (cond(item))
                {
                    return item;
                }
            }

            return null;
        }

        void IDataCollection.InsertRange(int index, object[] items) 
        {
            this.SetItemParents(items);

            this.EnsureCapacity(this._list.Count + items.Length);

            for (var i = 0; i < items.Length; i++)
            {
                this._list.Insert(index + i, (T)items[i]);
            }

            if (HasCollectionChanged)
            { 
                NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, items, index, true);
            } 
        } 
        
        void IDataCollection.InsertRange(int index, System.Collections.IEnumerable items)
        {
            var itemsArray = items as System.Collections.IList;
            if (itemsArray == null) 
            {
                itemsArray = new List<T>();
                foreach (var item in items)
                {
                    itemsArray.Add(item); 
                }
            }

            this.SetItemParents(itemsArray);

            for (var i = 0; i < itemsArray.Count; i++)
            {
                this._list.Insert(index + i, (T)itemsArray[i]);
            } 
            
            if (HasCollectionChanged) 
            {
                var newItems = new object[itemsArray.Count]; 
                for (var i = 0; i < newItems.Length; i++)
                {
                    newItems[i] = itemsArray[i];
                }
                NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, newItems, index, true); 
            }
        }

        void IDataCollection.MoveTo(IDataCollection collection, bool clear)
        {
            if (clear)
            {
                collection.Clear();
            }

            var items = this.ClearReturningItems(); 

            collection.AddRange(items); 
        }

        void IDataCollection.RemoveRange(object[] items)
        {
            var listFromIndex = 0; 
            var fromIndexInList = 0; 
            var notifyCount = 0; 
            
            for (var i = 0; i < items.Length; i++)
            {
                var item = (T)items[i];
                var index = this._list.IndexOf(item);

                if (index != -1)
                {
                    this.RemoveItemParent(item); 
                    this._list.RemoveAt(index); 
                    
                    if (HasCollectionChanged) 
                    {
                        if (notifyCount == 0)
                        {
                            listFromIndex = i; 
                            fromIndexInList = index;
                            notifyCount = 1;
                        } 
                        else if (index != fromIndexInList || i != listFromIndex + notifyCount)
                        {
                            NotifyRemoveItems(items, listFromIndex, notifyCount, fromIndexInList); 
                            listFromIndex = i;
                            fromIndexInList = index;
                            notifyCount = 1;
                        }
                        else
                        {
                            notifyCount++;
                        }
                    } 
                } 
            }

            if (notifyCount > 0) 
            {
                NotifyRemoveItems(items, listFromIndex, notifyCount, fromIndexInList);
            } 
        }

        void IDataCollection.RemoveRange(System.Collections.IEnumerable items)
        {
            int fromIndex = 0;
            List<object> itemsList = null; 

            if (HasCollectionChanged)
            { 
                itemsList = new List<object>(); 
            }

            int index;

            foreach (T item in items)
            {
                index = this._list.IndexOf(item);

                if (index != -1)
                {
                    this.RemoveItemParent(item);
                    this._list.RemoveAt(index);
                    
                    if (itemsList != null) 
                    {
                        if (itemsList.Count == 0)
                        {
                            fromIndex = index; 
                            itemsList.Add(item); 
                        }
                        else if (index != fromIndex)
                        {
                            NotifyCollectionChanged(DataCollectionChangedAction.Remove, itemsList.ToArray(), fromIndex, true, null, 0, false); 
                            itemsList.Clear();
                            itemsList.Add(item);
                            fromIndex = index;
                        }
                        else 
                        {
                            itemsList.Add(item); 
                        }
                    } 
                }
            }

            if (itemsList != null && itemsList.Count > 0) 
            {
                NotifyCollectionChanged(DataCollectionChangedAction.Remove, itemsList.ToArray(), fromIndex, true, null, 0, false); 
            } 
        }
        
        object[] IDataCollection.ToArray()
        {
            var array = new object[this.Count];

            for (int i = 0; i < this.Count; i++)
            {
                array[i] = this[i];
            } 

            return array;
        }
				
        bool IDataCollection.TryRemove(object item) 
        {
            var itemOfT = (T)item; 
            var index = this._list.IndexOf(itemOfT);
            if (index == -1) 
            {
                return false; 
            }
            
            this.RemoveItemParent(item); 
            this._list.RemoveAt(index);

            if (HasCollectionChanged) 
            { 
                NotifyCollectionChanged(DataCollectionChangedAction.Remove, item, index, false, null, 0, false);
            }

            return true;
        }

        #endregion //ICollection<T> members

        #region IEnumerable members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._list.GetEnumerator();
        }

        #endregion //IEnumerable members 
        
        #region IEnumerable<T> members 

        public System.Collections.Generic.IEnumerator<T> GetEnumerator() 
        {
            return this._list.GetEnumerator();
        }

        #endregion //IEnumerable<T> members

        #region IList members
        
        int System.Collections.IList.Add(object item)
        {
            var itemOfT = (T)item; 
            this.SetItemParent(itemOfT); 
            this._list.Add(itemOfT);

            if (HasCollectionChanged)
            { 
                NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, item, this._list.Count - 1, false);
            } 

            return this._list.Count - 1; 
        }
        
        bool System.Collections.IList.Contains(object item) 
        {
            return this.Contains((T)item);
        }
				
        int System.Collections.IList.IndexOf(object item) 
        {
            return this.IndexOf((T)item); 
        }

        void System.Collections.IList.Insert(int index, object item) 
        {
            var itemOfT = (T)item; 
            this.SetItemParent(itemOfT); 
            this._list.Insert(index, itemOfT); 
            
            if (HasCollectionChanged) 
            { 
                NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, item, index, false);
            } 
        }

        void System.Collections.IList.Remove(object item)
        {
            ((IDataCollection)this).TryRemove(item); 
        }

        #endregion //IList members

        #region IList<T> members
        
        public int IndexOf(T item) 
        {
            return this._list.IndexOf(item); 
        }
        
        public void Insert(int index, T item)
        {
            this.SetItemParent(item);
            this._list.Insert(index, item);

            if (HasCollectionChanged) 
            {
                NotifyCollectionChanged(DataCollectionChangedAction.Add, null, 0, false, item, index, false); 
            } 
        } 
        
        void System.Collections.Generic.IList<T>.RemoveAt(int index)
        {
            ((System.Collections.IList)this).RemoveAt(index); 
        }

        public void RemoveAt(int index)
        { 
            if(!this.HasCollectionChanged)
            {
                this.RemoveItemParent(this._list[index]); 
                this._list.RemoveAt(index);
                return;
            }

            var item = this[index]; 

            this.RemoveItemParent(item); 
            this._list.RemoveAt(index); 

            NotifyCollectionChanged(DataCollectionChangedAction.Remove, item, index, false, null, 0, false);
        }

        #endregion //IList<T> members
        
        #region INotifyDataCollectionDependency members

        void INotifyDataCollectionDependency.RegisterCollectionChanged(DataCollectionDependencyHandler handler)
        {
            this.RegisterCollectionDependency(handler);
        }

        void INotifyDataCollectionDependency.UnregisterCollectionChanged(DataCollectionDependencyHandler handler)
        {
            this.UnregisterCollectionDependency(handler);
        }

        #endregion

        #region Events

        [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "CollectionChanged is required in the API")]
        public event System.EventHandler<DataCollectionChangedEventArgs> CollectionChanged
        {
            add 
            {
                DataObjectImpl.Subscribe(this, DataCollection<T>.CollectionChangedEvent, value);
            }
            remove 
            {
                DataObjectImpl.Unsubscribe(this, value);
            }
        }

        #endregion

        #region Private Methods

        private object[] ClearReturningItems() 
        {
            var items = new object[this._list.Count];
            for (var i = 0; i < items.Length; i++)
            { 
                items[i] = this._list[i];
                this.RemoveItemParent(this._list[i]);
            }

            this._list.Clear();

            if (HasCollectionChanged && items.Length > 0)
            { 
                NotifyCollectionChanged(DataCollectionChangedAction.Clear, items, 0, true, null, 0, false); 
            }

            return items; 
        }

        private void EnsureCapacity(int min) 
        {
            if (this._list.Count < min) 
            {
                var newCapacity = this._list.Count == 0 ? 4 : this._list.Count * 2; 
                if (newCapacity < min)
                {
                    newCapacity = min; 
                }
                this._list.Capacity = newCapacity;
            }
        }

        private void NotifyCollectionChanged(DataCollectionChangedAction action, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, 
            bool newItemArray) 
        {
            DataObjectImpl.NotifyCollectionChanged(
                this, 
                DataCollection<T>.CollectionChangedEvent,
                action,
                oldItem, oldStartingIndex, oldItemArray,
                newItem, newStartingIndex, newItemArray);
        }

        private void NotifyRemoveItems(T[] items, int fromIndex, int count, int fromListIndex) 
        {
            object[] notifyItems = new object[count]; 
            System.Array.Copy(items, fromIndex, notifyItems, 0, count);
            NotifyCollectionChanged(DataCollectionChangedAction.Remove, notifyItems, fromListIndex, true, null, 0, false);
        }
        
        private void NotifyRemoveItems(object[] items, int fromIndex, int count, int fromListIndex) 
        {
            object[] notifyItems; 
            if (items.Length == count)
            { 
                notifyItems = items;
            }
            else 
            {
                notifyItems = new object[count]; 
                System.Array.Copy(items, fromIndex, notifyItems, 0, count);
            } 
            NotifyCollectionChanged(DataCollectionChangedAction.Remove, notifyItems, fromListIndex, true, null, 0, false);
        }

        private void RemoveItemParent(object item)
        {
            if(this._ownerObject != null && this._ownerProperty.IsSetParent)
            {
                var itemObject = item as DataObject;
                if (itemObject != null)
                {
                    itemObject.InvokeUnsetParent(this._ownerObject); 
                }
            }
        }
        
        private void RemoveItemParent(T item)
        {
            if(this._ownerObject != null && this._ownerProperty.IsSetParent)
            {
                var itemObject = item as DataObject;
                if (itemObject != null)
                { 
                    itemObject.InvokeUnsetParent(this._ownerObject); 
                }
            } 
        }

        private void RemoveItemParents(int index, int count)
        { 
            if(this._ownerObject != null && this._ownerProperty.IsSetParent)
            {
                for (var i = index; i < index + count; i++)
                {
                    var itemObject = this._list[i] as DataObject;
                    if (itemObject != null)
                    { 
                        itemObject.InvokeUnsetParent(this._ownerObject); 
                    }
                } 
            }
        }

        private void SetItemParent(T item)
        {
            if(this._ownerObject != null && this._ownerProperty.IsSetParent)
            {
                var itemObject = item as DataObject;
                if (itemObject != null)
                {
                    itemObject.InvokeSetParent(this._ownerObject, this._ownerProperty); 
                } 
            }
        }

        private void SetItemParents(T[] items)
        {
            if(this._ownerObject != null && this._ownerProperty.IsSetParent)
            {
                for (var i = 0; i < items.Length; i++)
                {
                    var itemObject = items[i] as DataObject;
                    if (itemObject != null)
                    {
                        itemObject.InvokeSetParent(this._ownerObject, this._ownerProperty); 
                    } 
                }
            }
        }

        private void SetItemParents(System.Collections.IList items)
        {
            if(this._ownerObject != null && this._ownerProperty.IsSetParent)
            {
                for (var i = 0; i < items.Count; i++)
                {
                    var itemObject = items[i] as DataObject;
                    if (itemObject != null)
                    {
                        itemObject.InvokeSetParent(this._ownerObject, this._ownerProperty); 
                    } 
                }
            }
        }

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 1;
            collection.Add(CollectionChangedEvent); 
        } 
        #endregion 
        
        public override DataType GetDataType() 
        {
            return DataCollection<T>.DataTypeInstance;
        }
    }

}
