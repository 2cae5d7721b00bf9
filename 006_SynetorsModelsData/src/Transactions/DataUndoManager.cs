using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace Synetors.Models.Data.Transactions
{
    /// <summary>
    /// Represents a manager of data tasks.
    /// </summary>
    internal class DataUndoManager : IDataUndoManager
    {
        #region Members

        /// <summary>
        /// Both stacks push and pop at the end of the list, so the last element is the next task to
        /// redo or undo.
        /// </summary>
        private readonly List<DataTask> _redoStack;
        private readonly ReadOnlyCollection<DataTask> _redoStackReadOnly;
        private readonly List<DataTask> _undoStack;
        private readonly ReadOnlyCollection<DataTask> _undoStackReadOnly;
        /// <summary>
        /// Set by BeginTransaction and cleared only by NotifyEnded. Undo and Redo run their own
        /// transactions without setting it.
        /// </summary>
        private DataUndoableTransaction _activeTransaction;
        /// <summary>
        /// True only while Undo or Redo replays a task. It is reset in finally, so an exception
        /// during replay does not leave it set.
        /// </summary>
        private bool _isUndoRedo;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataUndoManager"/> class.
        /// </summary>
        public DataUndoManager()
        {
            this._redoStack = new List<DataTask>();
            this._redoStackReadOnly = new ReadOnlyCollection<DataTask>(this._redoStack);

            this._undoStack = new List<DataTask>();
            this._undoStackReadOnly = new ReadOnlyCollection<DataTask>(this._undoStack);
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Gets a value indicating whether a task can be redone.
        /// </summary>
        /// <value>
        /// A value indicating whether a task can be redone.
        /// </value>
        public bool CanRedo { get { return this._redoStack.Count > 0; } }

        /// <summary>
        /// Gets a value indicating whether a task can be undone.
        /// </summary>
        /// <value>
        /// A value indicating whether a task can be undone.
        /// </value>
        public bool CanUndo { get { return this._undoStack.Count > 0; } }

        /// <summary>
        /// Gets a read only collection of the redo stack.
        /// </summary>
        /// <value>
        /// A read only collection of the redo stack.
        /// </value>
        /// <remarks>
        /// The last item in the list represents the last available task that can be redone.
        /// </remarks>
        public ReadOnlyCollection<DataTask> RedoStack { get { return this._redoStackReadOnly; } }

        /// <summary>
        /// Gets the redo task.
        /// </summary>
        public DataTask RedoTask { get { return this._redoStack.Count == 0 ? null : this._redoStack[this._redoStack.Count - 1]; } }

        /// <summary>
        /// Gets a read only collection of the undo stack.
        /// </summary>
        /// <value>
        /// A read only collection of the undo stack.
        /// </value>
        /// <remarks>
        /// The last item in the list represents the last available task that can be undone.
        /// </remarks>
        public ReadOnlyCollection<DataTask> UndoStack { get { return this._undoStackReadOnly; } }

        /// <summary>
        /// Gets the undo task.
        /// </summary>
        public DataTask UndoTask { get { return this._undoStack.Count == 0 ? null : this._undoStack[this._undoStack.Count - 1]; } }

        /// <summary>
        /// Gets the active transaction.
        /// </summary>
        /// <value>The active transaction.</value>
        public IDataTransaction ActiveTransaction { get { return this._activeTransaction; } }

        /// <summary>
        /// Gets a value indicating whether this instance is performing an undo or a redo.
        /// </summary>
        /// <value><c>true</c> if this instance is undo/redo; otherwise, <c>false</c>.</value>
        public bool IsUndoRedo { get { return this._isUndoRedo; } }

        #endregion

        #region Functions

        /// <summary>
        /// Begins a new <see cref="IDataTransaction"/>.
        /// </summary>
        /// <param name="description">
        /// The description of the <see cref="IDataTransaction"/>.
        /// </param>
        /// <returns>
        /// A new <see cref="IDataTransaction"/>.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// <para><seealso cref="IDataUndoManager"/> supports only one active transaction at a time and if another
        /// transaction is currently active an exception will be thrown when trying to begin another transaction.</para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// An undoable <see cref="IDataTransaction"/> can only be nested for as long as none of its changes are
        /// committed. This allows for creating a nested undoable <see cref="IDataTransaction"/> in a different transaction
        /// context which can be committed/rejected independently from the previous <see cref="IDataTransaction"/>.
        /// </para>
        /// <para>
        /// Transactions are useful when you need to capture a few potentially small changes so that you may rollback the
        /// transaction if necessary or finalize/commit the transaction if all the changes are successfully captured.
        /// </para>
        /// <para>
        /// This <see cref="IDataUndoManager"/> implementation provides the additional feature of capturing multiple operations into
        /// tasks which are stored an undo/redo stack which may be undone and redone.
        /// </para>
        /// </remarks>
        /// <seealso cref="ActiveTransaction"/>
        public IDataTransaction BeginTransaction(String description, ITransactionManager manager)
        {
            // Only one transaction begun here may be open. It stays active until its CommitChanges,
            // RejectChanges or Dispose ends it.
            if (this.ActiveTransaction != null)
                throw new InvalidOperationException(SR.TransactionAlreadyInProgress);

            this._activeTransaction = this.BeginDataTaskManagerTransaction(description, manager);
            this.NotifyStarted(this._activeTransaction);
            return this._activeTransaction;
        }


        /// <summary>
        /// Redoes the last task on the redo stack.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// There is no available task on the redo stack. <seealso cref="CanRedo"/>
        /// </exception>
        public void Redo()
        {
            if (this._redoStack.Count == 0)
                throw new InvalidOperationException(SR.NoTaskToRedo);

            int index = this._redoStack.Count - 1;
            // Every task on the stacks comes from CreateDataTask, and this cast requires an
            // override to still return a DataOperationTask.
            DataOperationTask task = (DataOperationTask)this._redoStack[index];
            // The task leaves the stack before replay; replaying records a new inverse task in its
            // place.
            this._redoStack.RemoveAt(index);

            // Replay runs in a fresh transaction on the task's own transaction manager, so its
            // changes are logged as a new task. If replay throws, the transaction is disposed
            // uncommitted, which tries to reject what was already applied.
            using (DataUndoableTransaction transaction = this.BeginDataTaskManagerTransaction(task))
            {
                this._isUndoRedo = true;
                try
                {
                    // A redo task holds the operations logged while undoing, so undoing them
                    // re-applies the original change.
                    task.Undo();
                }
                finally 
                {
                    this._isUndoRedo = false;
                }
                // The task goes on the undo stack without clearing the rest of the redo stack, so
                // later redos stay available.
                transaction.CommitChanges(CommitTaskAction.AddToUndoStack);
            }
        }

        /// <summary>
        /// Undoes the last task on the undo stack.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// There is no available task on the undo stack. <seealso cref="CanUndo"/>
        /// </exception>
        public void Undo()
        {
            if (this._undoStack.Count == 0)
                throw new InvalidOperationException(SR.NoTaskToUndo);

            int index = this._undoStack.Count - 1;
            DataOperationTask task = (DataOperationTask)this._undoStack[index];
            this._undoStack.RemoveAt(index);

            // Same scheme as Redo: the changes made by undoing are logged as a new task.
            using (DataUndoableTransaction transaction = this.BeginDataTaskManagerTransaction(task))
            {
                this._isUndoRedo = true;
                try
                {
                    task.Undo();
                }
                finally
                {
                    this._isUndoRedo = false;
                }
                // The inverse task goes on the redo stack, and the undo stack is left as it is.
                transaction.CommitChanges(CommitTaskAction.AddToRedoStack);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a data task descendant class.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="transaction">The transaction.</param>
        /// <returns>A new instance of a class derived from <see cref="DataTask"/>.</returns>
        protected virtual DataTask CreateDataTask(String description, DataTransaction transaction)
        {
            // The task keeps the array returned by Operations, which is a copy of this
            // transaction's part of the log.
            return new DataOperationTask(description, transaction.Operations, transaction.Manager);
        }

        #endregion

        #region Private Methods

        private void AddTask(String description, DataTransaction transaction, CommitTaskAction action)
        {
            DataTask task = this.CreateDataTask(description, transaction);
            this.AddTask(task, action);
        }

        private void AddTask(DataTask task, CommitTaskAction action)
        {
            switch (action)
            {
                // A new user change makes the redo history stale, so it is dropped.
                case CommitTaskAction.AddToUndoStackAndResetRedo:
                    this._undoStack.Add(task);
                    this._redoStack.Clear();
                    break;

                case CommitTaskAction.AddToUndoStack:
                    this._undoStack.Add(task);
                    break;

                case CommitTaskAction.AddToRedoStack:
                    this._redoStack.Add(task);
                    break;
            }
        }

        private DataUndoableTransaction BeginDataTaskManagerTransaction(DataOperationTask dataTask)
        {
            return this.BeginDataTaskManagerTransaction(dataTask.Description, dataTask.TransactionManager);
        }

        private DataUndoableTransaction BeginDataTaskManagerTransaction(String description, ITransactionManager manager)
        {
            // The wrapper keeps the description and uses it when the task is created on commit.
            return new DataUndoableTransaction(this, manager.BeginTransaction(), description);
        }

        private void NotifyStarted(IDataTransaction transaction)
        {
            if (this.Started != null)
                this.Started(this, new DataTransactionEventArgs(transaction));
        }

        private void NotifyEnded(IDataTransaction transaction)
        {
            // The active transaction is cleared before Ended is raised, so handlers may begin a
            // new transaction.
            this._activeTransaction = null;
            if (this.Ended != null)
                this.Ended(this, new DataTransactionEventArgs(transaction));
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a transaction has been started.
        /// </summary>
        public event EventHandler<DataTransactionEventArgs> Started;

        /// <summary>
        /// Raised when a transaction has been ended.
        /// </summary>
        public event EventHandler<DataTransactionEventArgs> Ended;

        #endregion

        #region Nested Types

        /// <summary>
        /// Wraps a DataTransaction, turns its operations into a task on commit, and disposes the
        /// inner transaction.
        /// </summary>
        private class DataUndoableTransaction : IDataTransaction, IDisposable
        {
            #region Members

            private readonly DataUndoManager _dataTaskManager;
            private readonly DataTransaction _dataTransaction;

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="DataUndoableTransaction"/> class.
            /// </summary>
            /// <param name="dataTaskManager">The data task manager.</param>
            /// <param name="dataTransaction">The data transaction.</param>
            /// <param name="description">The description.</param>
            internal DataUndoableTransaction(DataUndoManager dataTaskManager, DataTransaction dataTransaction, String description)
            {
                this._dataTransaction = dataTransaction;
                this._dataTaskManager = dataTaskManager;

                this.Description = description;
            }

            #endregion

            #region Properties and Indexers

            /// <summary>
            /// Gets a value indicating whether this instance is committed.
            /// </summary>
            /// <value><c>true</c> if the underlying transaction is committed; otherwise, <c>false</c>.</value>
            public bool Committed { get { return this._dataTransaction.Committed; } }

            /// <summary>
            /// Gets or sets the description.
            /// </summary>
            /// <value>The description.</value>
            public String Description { get; set; }

            #endregion

            #region Functions

            /// <summary>
            /// Commits the changes made to data during the transaction.
            /// </summary>
            public void CommitChanges()
            {
                // A normal commit clears the redo stack. Undo and Redo call the overload that
                // takes an action instead, so they never reach NotifyEnded.
                this.CommitChanges(CommitTaskAction.AddToUndoStackAndResetRedo);
                this._dataTaskManager.NotifyEnded(this);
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
                // A rejected transaction adds no task.
                this._dataTransaction.RejectChanges();
                this._dataTaskManager.NotifyEnded(this);
            }

            #endregion

            #region Methods

            /// <summary>
            /// <see cref="M:System.IDisposable.Dispose" />
            /// </summary>
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion

            #region Internal Methods

            internal void CommitChanges(CommitTaskAction action)
            {
                // The inner commit runs first and throws if it was already committed or rejected,
                // so no task is added in that case.
                this._dataTransaction.CommitChanges();

                DataOperation[] operations = this._dataTransaction.Operations;
                // An empty transaction adds no task. No empty undo step appears, and a normal
                // commit then leaves the redo stack intact.
                if (operations.Length > 0)
                    this._dataTaskManager.AddTask(this.Description, this._dataTransaction, action);
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Releases unmanaged and - optionally - managed resources
            /// </summary>
            private void Dispose(Boolean disposing)
            {
                // Disposing an uncommitted inner transaction tries to reject its changes.
                if (disposing)
                {
                    try
                    {
                        this._dataTransaction.Dispose();
                    }
                    finally
                    {
                        if (this._dataTaskManager._activeTransaction == this)
                            this._dataTaskManager.NotifyEnded(this);
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// A committed group of operations that is reversed as one step. It keeps the transaction
        /// manager that recorded them, so a replay is logged through the same manager.
        /// </summary>
        private class DataOperationTask : DataTask
        {
            #region Members

            private readonly DataOperation[] _operations;
            private readonly ITransactionManager _transactionManager;

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="DataOperationTask"/> class.
            /// </summary>
            /// <param name="description">The description of the task.</param>
            /// <param name="operations">The operations.</param>
            /// <param name="manager">The manager.</param>
            internal DataOperationTask(String description, DataOperation[] operations, ITransactionManager manager)
                : base(description)
            {
                this._operations = operations;
                this._transactionManager = manager;
            }

            #endregion

            #region Properties and Indexers

            public ITransactionManager TransactionManager { get { return this._transactionManager; } }


            #endregion

            #region Functions

            /// <summary>
            /// Undoes the operations in the data task on all elements in the data task.
            /// </summary>
            protected internal override void Undo()
            {
                // Undo runs last to first so each operation sees the state it left behind. After
                // two removals at index 2, the second item is inserted back at 2 first and then
                // the first item at 2, restoring the original order.
                int count = this._operations.Length;

                // undo operations in reverse order
                for (int i = count - 1; i >= 0; i--)
                {
                    this._operations[i].Undo();
                }
            }
            #endregion
        }

        /// <summary>
        /// Where a committed task goes. Normal commits use AddToUndoStackAndResetRedo, Redo uses
        /// AddToUndoStack, and Undo uses AddToRedoStack.
        /// </summary>
        private enum CommitTaskAction
        {
            AddToUndoStack,
            AddToUndoStackAndResetRedo,
            AddToRedoStack
        }
        #endregion
    }
}
