/*
 * Static entry points that reach a DataObject's transaction support through its context: objects
 * whose context is a TransactionContext can begin transactions and report their manager, and the
 * other helpers attach a new manager or run an action as one undoable unit.
 */
using System;


namespace Synetors.Models.Data.Transactions {
    public static class DataTransactions {

        public static IDataTransaction BeginTransaction( DataObject obj ) {
            TransactionContext context = obj.DataContext as TransactionContext;
            if (context == null) {
                throw new InvalidOperationException( SR.DataObjectDoesNotSupportTransactions );
            }
            return context.BeginTransaction();
        }

        public static bool IsAttached( DataObject obj ) {
            // Any context counts here, including ones that do not support transactions.
            return obj.DataContext != null;
        }

        public static bool SupportsTransactions( DataObject obj ) {
            return obj.DataContext is TransactionContext;
        }

        public static void AttachTransactionManager( DataObject obj ) {
            TransactionManager manager = new TransactionManager {Autocommit = true};
            manager.Manage( obj );
        }

        public static IDataUndoManager CreateUndoManager() {
            return new DataUndoManager();
        }

        /// <summary>
        /// Records the action's changes in a fresh undo manager under one transaction and commits
        /// it; if the action throws, the commit is skipped but the session is still disposed. The
        /// returned task wraps UndoStack[0], or null when nothing was recorded.
        /// </summary>
        public static DataUndoableTask RunUndoableTask( ITransactionManager manager, Action action ) {
            DataUndoManager undoManager = new DataUndoManager();
            using ( IDataTransaction session = undoManager.BeginTransaction( string.Empty, manager ) ) {
                action();
                session.CommitChanges();
            }

            return new DataUndoableTask( undoManager.UndoStack.Count > 0 ? undoManager.UndoStack[ 0 ] : null );
        }

        public static ITransactionManager GetTransactionManager( DataObject obj ) {
            TransactionContext context = obj.DataContext as TransactionContext;
            if ( context == null ) {
                throw new InvalidOperationException( SR.DataObjectDoesNotSupportTransactions );
            }
            return context.Manager;
        }
    }

    /// <summary>
    /// Thin wrapper whose Undo does nothing when no task was recorded.
    /// </summary>
    public class DataUndoableTask {
        private readonly DataTask _dataTask;

        public DataUndoableTask( DataTask dataTask ) {
            _dataTask = dataTask;
        }

        public void Undo() {
            if ( _dataTask != null ) {
                _dataTask.Undo();
            }
        }
    }
}
