/*
 * Event data types for the transaction lifecycle: the begin and commit arguments carry the
 * DataTransaction, settable only in the constructor, while the rejection arguments carry no data.
 */
using System;


namespace Synetors.Models.Data.Transactions {
    public class BeginEventArgs : EventArgs {
        public BeginEventArgs( DataTransaction transaction ) {
            this.Transaction = transaction;
        }

        public DataTransaction Transaction {
            get;
            private set;
        }
    }

    public class CommittedEventArgs : EventArgs {
        public CommittedEventArgs( DataTransaction transaction ) {
            this.Transaction = transaction;
        }

        public DataTransaction Transaction {
            get;
            private set;
        }
    }

    public class RejectedEventArgs : EventArgs {

    }
}
