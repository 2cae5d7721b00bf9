/*
 * Event data carrying the transaction that a TransactionManager reports in its Started and Ended
 * events; the transaction is fixed when the arguments are built.
 */
using System;
using Synetors.Models.Data.Visitors;


namespace Synetors.Models.Data.Transactions {
    public class DataTransactionEventArgs : EventArgs {
        private readonly IDataTransaction _transaction;

        public DataTransactionEventArgs( IDataTransaction transaction ) {
            _transaction = transaction;
        }

        public IDataTransaction Transaction {
            get {
                return _transaction;
            }
        }
    }
}
