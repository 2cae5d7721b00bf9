/*
 * Tracks the active transaction as the top of a chain linked through each transaction's Parent:
 * CreateTransaction passes the current active transaction as the parent, and committing or
 * rejecting makes that parent active again. BeginTransaction refuses a second transaction unless
 * nesting is enabled and raises Started; the internal Notify methods raise BeforeCommit and Ended.
 * Manage and Detach connect an object graph to this manager through an AttachingContext.
 */
using System;
using Synetors.Models.Data.Visitors;


namespace Synetors.Models.Data.Transactions {
    public class TransactionManager : ITransactionManager {
        private DataTransaction _active;

        #region Events
        public event EventHandler<DataTransactionEventArgs> Started;
        public event EventHandler<EventArgs> BeforeCommit;
        public event EventHandler<DataTransactionEventArgs> Ended;
        #endregion Events

        #region Properties

        public bool InProgress {
            get {
                return ActiveTransaction != null;
            }
        }

        public DataTransaction ActiveTransaction {
            get {
                return this._active;
            }
            protected set {
                this._active = value;
            }
        }

        /// <summary>
        /// When false, only one transaction may be active at a time.
        /// </summary>
        public bool SupportsNestedTransactions { get; set; }
        public bool Autocommit { get; set; }
        #endregion

        #region Public
        public void Manage( DataObject obj ) {
            AttachingContext context = new AttachingContext( this );
            context.Attach( obj );
        }

        public void Detach( DataObject obj ) {
            AttachingContext context = obj.DataContext as AttachingContext;
            // Only a context that names this manager may be detached here, so one manager cannot
            // release another's graph.
            if ( context == null || context.Manager != this ) {
                throw new ArgumentException( SR.NotOwnedByThisTransactionManager );
            }
            context.Detach( obj );
            return;
        }

        public virtual DataTransaction BeginTransaction() {
            if ( !SupportsNestedTransactions && ActiveTransaction != null ) {
                throw new InvalidOperationException( SR.TransactionAlreadyInProgress );
            }
            DataTransaction transaction = CreateTransaction();
            this._active = transaction;
            // Copying the delegate to a local before the null check keeps an unsubscribe between
            // the check and the call from causing a null invocation.
            var h = this.Started;
            if( h != null ) {
                h( this, new DataTransactionEventArgs( transaction ) );
            }
            return transaction;
        }
        #endregion Public

        #region Internal
        internal void NotifyBeforeCommit() {
            var h = BeforeCommit;
            if ( h != null ) {
                h( this, EventArgs.Empty );
            }
        }

        internal void NotifyTransactionEnded( DataTransaction transaction ) {
            var h = Ended;
            if ( h != null ) {
                h( this, new DataTransactionEventArgs( transaction ) );
            }
        }

        /// <summary>
        /// Pops to the parent whichever transaction ended, so nested transactions have to end
        /// innermost first.
        /// </summary>
        protected internal virtual void RejectTransaction() {
            _active = _active.Parent;
        }

        /// <summary>
        /// Same pop as RejectTransaction; overrides add their work around the base call.
        /// </summary>
        protected internal virtual void CommitTransaction(DataTransaction transaction) {
            _active = _active.Parent;
        }
        #endregion

        #region Protected


        /// <summary>
        /// With nesting, the new transaction's parent is the one active now; without it, the check
        /// in BeginTransaction ensures the parent is null.
        /// </summary>
        protected virtual DataTransaction CreateTransaction() {
            return new DataTransaction( this, ActiveTransaction );
        }


        #endregion
    }
}
