using System;
namespace Synetors.Models.Data.Transactions
{
    /// <summary>
    /// A data manipulation operation.
    /// </summary>
    /// <remarks>
    /// <p>Operations are used by transactions to track changes made to data.</p>
    /// </remarks>
    public struct DataOperation
    {
        /// <summary>
        /// The factories encode the kind of operation: a null property marks a collection
        /// operation, and the sign of the index tells an insert from a removal.
        /// </summary>
        private DataOperation(DataObject obj, DataProperty property, int index, object data)
        {
            this._obj = obj;
            this._property = property;
            this._index = index;
            this._data = data;
        }

        /// <summary>
        /// Gets the object on which the operation occurred.
        /// </summary>
        /// <value>The object added to, removed from, or changed.</value>
        public DataObject Object { get { return this._obj; } }

        /// <summary>
        /// Gets the property on which the operation occurred.
        /// </summary>
        /// <value>The property being changed; otherwise, <c>null</c> if the object is an <see cref="IDataCollection"/>.</value>
        public DataProperty Property { get { return this._property; } }

        /// <summary>
        /// Gets the index at which the operation occurred.
        /// </summary>
        /// <value>The index at which the operation occurred; <c>0</c> if the operation
        /// is a property change.</value>
        public int Index { get { return !this.IsInsert ? ~this._index : this._index; } }

        /// <summary>
        /// Gets the number of items being inserted, removed, or changed.
        /// </summary>
        /// <value>Returns <c>1</c> if the operation is an insert, remove, or property change; <c>2</c> and above
        /// if an insert-range or a remove-range.</value>
        public int Count
        {
            get
            {
                // Any object[] here is a range, because a single item that is itself an array gets
                // wrapped on creation. A wrapped array therefore counts as 1.
                object[] objects = this._data as object[];
                return objects == null ? 1 : objects.Length;
            }
        }

        /// <summary>
        /// Gets the value associated with the operation.
        /// </summary>
        /// <value>The value associated with the operation.</value>
        /// <remarks>
        /// <p><seealso cref="Count"/> will be <c>1</c> if the operation is an insert, remove,
        /// or property change. Otherwise, if <c>Count</c> is larger,
        /// <c>Value</c> will return the array of values associated with the operation.</p>
        /// </remarks>
        public object Value { get { return this._data; } }


        /// <summary>
        /// Gets the items associated with the operation.
        /// </summary>
        /// <value>The values associated with the operation.</value>
        public object[] Items { get { return this._data as object[] ?? new[] { this._data }; } }

        /// <summary>
        /// Gets whether the object on which the operation occurred is an <see cref="IDataCollection"/>.
        /// </summary>
        /// <value><c>true</c> for an insert, removal, or range change; <c>false</c> for a property change.</value>
        public bool IsCollection { get { return this._property == null; } }

        /// <summary>
        /// Gets whether the operation is an insert or a removal.
        /// </summary>
        /// <value><c>true</c> for an insert or a property change; <c>false</c> for a removal.</value>
        public bool IsInsert { get { return this._index >= 0; } }

        /// <summary>
        /// Creates a new operation to record the addition of an item to a collection.
        /// </summary>
        /// <param name="collection">The target collection.</param>
        /// <param name="index">The zero-based index at which the addition was made.</param>
        /// <param name="newItem">The item being added.</param>
        /// <returns>A new <see cref="DataOperation"/>.</returns>
        public static DataOperation CreateCollectionAdd(IDataCollection collection, int index, object newItem)
        {
            DataObject obj = (DataObject)collection;
            // Wrap an array item so Count, Items and Undo treat it as one item, not a range.
            // Adding an object[3] as one item stores object[1] { item }, and Count is 1.
            if (newItem is object[])
                return new DataOperation(obj, null, index, new[] { newItem });
            else
                return new DataOperation(obj, null, index, newItem);
        }
        
        /// <summary>
        /// Creates a new operation to record the addition of items to a collection.
        /// </summary>
        /// <param name="collection">The target collection.</param>
        /// <param name="index">The zero-based index at which the additions were made.</param>
        /// <param name="newItems">The item being added.</param>
        /// <returns>A new <see cref="DataOperation"/>.</returns>
        public static DataOperation CreateCollectionAddArray(IDataCollection collection, int index, object[] newItems)
        {
            // A one-element array is recorded as a single item, so a range always holds two or
            // more items. An empty array is stored as is and gives a Count of 0;
            // MarkCollectionChanged never passes one.
            if (newItems.Length == 1)
                return CreateCollectionAdd(collection, index, newItems[0]);
            return new DataOperation((DataObject)collection, null, index, newItems);
        }

        /// <summary>
        /// Creates a new operation to record the removal of an item from a collection.
        /// </summary>
        /// <param name="collection">The target collection.</param>
        /// <param name="index">The zero-based index at which the deletion was made.</param>
        /// <param name="oldItem">The item being removed.</param>
        /// <returns>A new <see cref="DataOperation"/>.</returns>
        public static DataOperation CreateCollectionRemove(IDataCollection collection, int index, object oldItem)
        {
            DataObject obj = (DataObject)collection;
            // The removal index is stored as its complement; see _index.
            if (oldItem is object[])
                return new DataOperation(obj, null, ~index, new[] { oldItem });
            else
                return new DataOperation(obj, null, ~index, oldItem);
        }

        /// <summary>
        /// Creates a new operation to record the removal of an item from a collection.
        /// </summary>
        /// <param name="collection">The target collection.</param>
        /// <param name="index">The zero-based index at which the deletion was made.</param>
        /// <param name="oldItems">The items being removed.</param>
        /// <returns>A new <see cref="DataOperation"/>.</returns>
        public static DataOperation CreateCollectionRemoveArray(IDataCollection collection, int index, object[] oldItems)
        {
            // As with adds, a one-element removal is recorded as a single item.
            if (oldItems.Length == 1)
                return CreateCollectionRemove(collection, index, oldItems[0]);
            return new DataOperation((DataObject)collection, null, ~index, oldItems);
        }

        /// <summary>
        /// Creates a new operation to record the change of a property's value on an object.
        /// </summary>
        /// <param name="obj">The object whose property's value changed.</param>
        /// <param name="property">The property whose value changed.</param>
        /// <param name="oldValue">The value to restore if the change is undone.</param>
        /// <returns>A new <see cref="DataOperation"/>.</returns>
        public static DataOperation CreatePropertyChanged(DataObject obj, DataProperty property, object oldValue)
        {
            // An index of 0 makes a property change read as IsInsert true with Index 0. The value
            // kept is the old one, which Undo writes back.
            return new DataOperation(obj, property, 0, oldValue);
        }

        /// <summary>
        /// Returns whether two <see cref="DataOperation"/> instances are equal.
        /// </summary>
        /// <param name="op1">A <see cref="DataOperation"/> instance.</param>
        /// <param name="op2">Another <see cref="DataOperation"/> instance.</param>
        /// <returns><c>true</c> if the two instances are equal or their values are equal.</returns>
        public static bool operator ==(DataOperation op1, DataOperation op2)
        {
            // The raw index is compared, so an insert and a removal at the same position differ: 2
            // against -3. Data values are compared through DataObject.EqualValues.
            return op1._obj == op2._obj &&
                op1._property == op2._property &&
                op1._index == op2._index &&
                DataObject.EqualValues(op1._data, op2._data);
        }

        /// <summary>
        /// Returns whether two <see cref="DataOperation"/> instances are NOT equal.
        /// </summary>
        /// <param name="op1">A <see cref="DataOperation"/> instance.</param>
        /// <param name="op2">Another <see cref="DataOperation"/> instance.</param>
        /// <returns><c>true</c> if the two instances are not equal and their values are not equal.</returns>
        public static bool operator !=(DataOperation op1, DataOperation op2) { return !(op1 == op2); }

        /// <summary>
        /// Returns whether a given object is equal to this instance.
        /// </summary>
        /// <param name="obj">An object.</param>
        /// <returns>
        /// <c>true</c> if <see paramref="obj"/> is a <see cref="DataOperation"/> instance and is equal
        /// to this instance; <c>false</c> otherwise.
        /// </returns>
        public override bool Equals(object obj) { return obj is DataOperation ? this == (DataOperation)obj : false; }

        /// <summary>
        /// Gets a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance based on the object and possibly the property involved.</returns>
        public override int GetHashCode()
        {
            // Only the object and property feed the hash. Equal operations, and operations matched
            // by the object/property comparer in DataTransaction, therefore hash alike.
            return this._property == null ? this._obj.GetHashCode() : this._obj.GetHashCode() | this._property.GlobalIndex;
        }

        /// <summary>
        /// Gets a human-readable description.
        /// </summary>
        /// <returns>A human-readable description of the operation.</returns>
        public override string ToString()
        {
            if (this._property != null)
                return "Set " + this.Object + "." + this.Property;
            // A non-property operation is expected to be on an IDataCollection. The description
            // shows the collection's owner, not the collection.
            IDataCollection collection = this.Object as IDataCollection;
            if (this.IsInsert)
                return "Add to " + collection.OwnerObject + "." + collection.OwnerProperty;
            else
                return "Remove from " + collection.OwnerObject + "." + collection.OwnerProperty;
        }

        /// <summary>
        /// Applies the inverse of this operation. An insert is reversed by removing the same items
        /// by value. A removal is reversed by inserting the items back at the recorded index.
        /// </summary>
        public void Undo()
        {
            if (this._property != null)
            {
                // Writes back the value held before the change.
                this._property.SetValue(this._obj, this._data);
                return;
            }

            IDataCollection collection = (IDataCollection)this._obj;
            object[] objects;
            // An index at or above zero means the items were inserted, so undoing removes them.
            if (this._index >= 0)
            {
                objects = this._data as object[];
                if (objects != null)
                    collection.RemoveRange(objects);
                else
                    collection.Remove(this._data);
            }
            else
            {
                // Recover the removal index from its complement.
                int index = ~this._index;
                objects = this._data as object[];
                if (objects != null)
                    collection.InsertRange(index, objects);
                else
                    collection.Insert(index, this._data);
            }
        }

        /// <summary>
        /// Holds a single item, or an object[] when the operation covers two or more items.
        /// </summary>
        private readonly object _data;
        /// <summary>
        /// An insert index is stored as is and a removal index as its bitwise complement, so the
        /// sign alone tells them apart. A removal at 3 is stored as -4 and read back as 3. A
        /// removal at 0 becomes -1, which is still negative.
        /// </summary>
        private readonly int _index;
        private readonly DataObject _obj;
        /// <summary>
        /// Null for collection operations; non-null marks a property change.
        /// </summary>
        private readonly DataProperty _property;
    }
}
