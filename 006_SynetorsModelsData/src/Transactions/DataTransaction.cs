using System;
using System.Collections.Generic;
using System.Collections;
namespace Synetors.Models.Data.Transactions
{
    /// <summary>
    /// Represents a low level semi-transactional general data access class.
    /// </summary>
    public class DataTransaction : IDataTransaction, IDisposable
    {
        /// <summary>
        /// Two operations count as the same when they touch the same object and property, whatever
        /// their value or index. This is how only the first change of each property is kept.
        /// </summary>
        private class DataOperationObjectPropertyComparer : IEqualityComparer<DataOperation> 
        {
            public bool Equals(DataOperation x, DataOperation y)
            {
                return x.Property == y.Property && x.Object == y.Object;
            }

            public int GetHashCode(DataOperation obj)
            {
                // DataOperation hashes only the object and property, which agrees with Equals
                // above.
                return obj.GetHashCode();
            }
        }

        #region Members

        private readonly TransactionManager _manager;
        /// <summary>
        /// One list is shared by a root transaction and all its nested transactions. Each
        /// transaction owns the entries from _logStart to the end.
        /// </summary>
        private readonly List<DataOperation> _log;
        private readonly int _logStart;
        private readonly DataTransaction _parentTransaction;
     
        private bool _committed;
        private bool _rejected;
        private bool _disposed;
        /// <summary>
        /// Bitwise OR of the keys of all properties logged so far. It is a quick filter run before
        /// the exact check in _operationsSet.
        /// </summary>
        private long _propertiesChangedHash;

        /// <summary>
        /// Cached copy of this transaction's part of the log, reset to null whenever an operation
        /// is recorded.
        /// </summary>
        private DataOperation[] _operations;

        /// <summary>
        /// Built only when the filter first reports a possible repeat.
        /// </summary>
        private HashSet<DataOperation> _operationsSet;
        #endregion // Members
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DataTransaction"/> class.
        /// </summary>
        /// <param name="manager">The transaction manager.</param>
        /// <param name="parentTransaction">The parent transaction or <c>null</c>.</param>
        protected internal DataTransaction(TransactionManager manager, DataTransaction parentTransaction)
        {
            this._manager = manager;
            this._parentTransaction = parentTransaction;
            if (this._parentTransaction == null)
            {
                this._log = new List<DataOperation>();
                this._log.Clear();
                this._logStart = 0;
            }
            else
            {
                this._log = this._parentTransaction._log;
                // A nested transaction appends to the parent's log after the parent's existing
                // entries. With 3 entries already logged, the child owns entries from index 3 on,
                // and these also fall in the parent's range.
                this._logStart = this._log.Count;
            }
        }

        #endregion // Constructor
        #region Properties and Indexers
        /// <summary>
        /// Gets a value indicating whether committed.
        /// </summary>
        /// <value>
        /// <c>true</c> if committed; otherwise, <c>false</c>.
        /// </value>
        public bool Committed { get { return this._committed; } }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// Gets the operations.
        /// </summary>
        /// <value>The operations.</value>
        public DataOperation[] Operations
        {
            get
            {
                if (this._operations == null)
                {
                    // Copies from _logStart to the end: 5 entries with _logStart 3 give a
                    // 2-element array.
                    this._operations = new DataOperation[this._log.Count - this._logStart];
                    this._log.CopyTo(this._logStart, this._operations, 0, this._operations.Length);
                }
                return this._operations;
            }
        }

        internal DataTransaction Parent { get { return this._parentTransaction; } }

        protected internal TransactionManager Manager { get { return this._manager; } }
        #endregion // Properties and Indexers
        #region Methods

        /// <summary>
        /// Commits the changes made to data during the transaction.
        /// </summary>
        public void CommitChanges()
        {
            if (this._committed)
                throw new InvalidOperationException(SR.TransactionAlreadyCommited);

            if (this._rejected)
                throw new InvalidOperationException(SR.TransactionWasRejectedCannotCommitChanges);

            // Raised before _committed is set, so changes made by handlers are still recorded in
            // this transaction.
            this._manager.NotifyBeforeCommit();
            this._committed = true;
            this._manager.CommitTransaction(this);
            this._manager.NotifyTransactionEnded(this);
        }

        /// <summary>
        /// Commits the changes and sets the description.
        /// </summary>
        /// <param name="description">The description of the committed task.</param>
        /// <seealso cref="CommitChanges()"/>
        public void CommitChanges(String description)
        {
            this.Description = description;
            this.CommitChanges();
        }

        /// <summary>
        /// Reverts all changes made during the transaction.
        /// </summary>
        public void RejectChanges()
{
    if (this._committed)
        throw new InvalidOperationException(SR.TransactionWasCommitCannotRejectChanges);

    if (this._rejected)
        throw new InvalidOperationException(SR.TransactionAlreadyRejected);

    // Only the manager's active transaction may be rejected, so a parent cannot be rolled back
    // while a nested transaction is active.
    if (!Object.ReferenceEquals(this._manager.ActiveTransaction, this))
        throw new InvalidOperationException(SR.TransactionNoActiveCannotCommitOrRejectChanges);

    // start at eh end of our part of the list and undo each operation until we get to the start.
    for (int i = this._log.Count - 1; i >= this._logStart; i--)
        this._log[i].Undo();

    // Drop the undone entries so the log ends where this transaction began.
    if (this._logStart == 0)
    {
        this._log.Clear();
    }
    else
    {
        this._log.RemoveRange(this._logStart, this._log.Count - this._logStart);
    }

    this._rejected = true;
    this._manager.RejectTransaction();
    this._manager.NotifyTransactionEnded(this);

}
        /// <summary>
        /// Releases the transaction, rejecting its changes if they were neither committed nor rejected.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to
        /// release only unmanaged resources.</param>
        protected virtual void Dispose(Boolean disposing)
{
    if (!this._disposed)
    {
        // An unfinished transaction is rolled back on dispose. An exception from the rollback,
        // such as the one for a transaction that is not active, is swallowed so Dispose does not
        // throw.
        if (disposing && !this._committed && !this._rejected)
        {
            try
            {
                this.RejectChanges();
            }
            catch
            {
            }
        }

        // now we are in a good state.
        this._disposed = true;

        // Only the root owns the log; nested transactions leave the shared list to their parent.
        if (this._parentTransaction == null)
        {
            this._log.Clear();
            DataPool.Release(this._log);
        }
    }

}
        #endregion // Methods
        #region Protected Methods
        /// <summary>
        /// Marks a <see cref="DataCollection{T}"/> as created instead of the more common, just created with no operations.
        /// </summary>
        /// <param name="collection">The collection.</param>
        protected internal virtual void MarkCollectionCreated(IDataCollection collection) { }

        /// <summary>
        /// Marks a collection as changed.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="oldItem">The item or items being removed.</param>
        /// <param name="oldStartingIndex">The index being removed at for a single item removal or the starting
        /// index of a range removal.</param>
        /// <param name="oldItemArray">Whether the old item is an array.</param>
        /// <param name="newItem">The item or items being added.</param>
        /// <param name="newStartingIndex">The index being added at for a single item addition or the starting
        /// index of a range addition.</param>
        /// <param name="newItemArray">Whether the new item is an array.</param>
        protected internal virtual void MarkCollectionChanged(IDataCollection collection, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, Boolean newItemArray)
        {
            if (!this._committed && !IgnoreProperty(collection.OwnerProperty))
            {
                // A null item means no removal or addition, so null items are never recorded. The
                // removal is logged before the addition, so a replace is undone by removing the
                // new item first and then reinserting the old one.
                if (oldItem != null)   // Removed!
                {
                    if (oldItemArray)
                    {
                        object[] items = (object[])oldItem;
                        // Empty ranges record nothing.
                        if (items.Length > 0)
                            this.Add(DataOperation.CreateCollectionRemoveArray(collection, oldStartingIndex, items));
                    }
                    else
                        this.Add(DataOperation.CreateCollectionRemove(collection, oldStartingIndex, oldItem));
                }
                if (newItem != null)    // Added!
                {
                    if (newItemArray)
                    {
                        object[] items = (object[])newItem;

                        if (items.Length > 0)
                            this.Add(DataOperation.CreateCollectionAddArray(collection, newStartingIndex, items));
                    }
                    else
                        this.Add(DataOperation.CreateCollectionAdd(collection, newStartingIndex, newItem));
                }
                this._operations = null;
            }
        }

        /// <summary>
        /// Marks a property as changed.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> instance.</param>
        /// <param name="property">The property.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected internal virtual void MarkPropertyChanged(DataObject obj, DataProperty property, object oldValue, object newValue)
        {
            if (!this._committed && !IgnoreProperty(property))
            {
                DataOperation op;
                long hashCode = obj.GetHashCode() | property.GlobalIndex;
                // Only the first change of each object and property is logged, keeping the value
                // from before the transaction so undo restores it. Example: object hash 0b1010
                // with GlobalIndex 0b0001 gives key 0b1011. If all those bits are already set, the
                // property may have been logged and the exact set decides; otherwise it certainly
                // was not.
                if ((this._propertiesChangedHash & hashCode) == hashCode)
                {
                    if (this._operationsSet == null)
                    {
                        this._operationsSet = new HashSet<DataOperation>(new DataOperationObjectPropertyComparer());
                        // Seed the set from this transaction's part of the log only.
                        for (int i = this._logStart; i < this._log.Count; i++)
                            this._operationsSet.Add(this._log[i]);
                    }
                    op = DataOperation.CreatePropertyChanged(obj, property, oldValue);
                    // Already logged in this transaction, so this later change is not recorded.
                    if (!this._operationsSet.Add(op))
                        return;
                }
                else
                {
                    op = DataOperation.CreatePropertyChanged(obj, property, oldValue);
                    // Once the set exists, keep it in step with the log.
                    if (this._operationsSet != null)
                        this._operationsSet.Add(op);
                }

                this.Add(op);
                this._propertiesChangedHash |= hashCode;
                this._operations = null;
            }
        }

        private static Boolean IgnoreProperty(DataProperty property)
        {
            // A null property, as on a collection with no owner property, is recorded. Changes to
            // non-undoable, calculated and UuidExtensionProperty properties never are.
            return property != null && 
                (!property.IsUndoable || property.IsCalculated ||
                    property == DataId.UuidExtensionProperty 
                    );
        }
        #endregion
        #region Private Methods
        private void Add(DataOperation operation)
        {
            this._log.Add(operation);
        }
        #endregion // Private Methods
    }
}
