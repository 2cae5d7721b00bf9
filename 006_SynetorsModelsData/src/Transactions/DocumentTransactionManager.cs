/*
 * Transaction manager whose managed graphs are whole documents: Manage gives the document root a
 * document context, and each committed transaction stamps the documents it touched as modified.
 * The static helpers read an object's document and modification time from its context and fall
 * back to null or a zero-tick DateTime when the object is not in a managed document.
 */
using System;
using Synetors.Models.Data.Visitors;


namespace Synetors.Models.Data.Transactions {
    public class DocumentTransactionManager : TransactionManager {
        public static DataDocument GetOwnerDocument( DataObject obj ) {
            IDataDocumentContext context = obj.DataContext as IDataDocumentContext;
            if ( context == null ) {
                return null;
            }
            return context.Document;
        }

        public static DateTime GetLastModificationTime( DataObject obj ) {
            IDataDocumentContext context = obj.DataContext as IDataDocumentContext;
            if ( context == null ) {
                // Zero ticks, the same value as DateTime.MinValue, marks an object that is not
                // under document management.
                return new DateTime(0);
            }
            return context.LastModificationTime;
        }

        #region Public

        public virtual void Manage( DataDocument document ) {
            IDataDocumentContext container = this.CreateContext( document );
            container.Attach();
        }

        public void Detach( DataDocument document ) {
            // Uses the context of the document's root, which is the one Manage set up.
            IDataDocumentContext container = document.RootObject.DataContext as IDataDocumentContext;
            container.Detach();
        }
        #endregion

        /// <summary>
        /// Lets the base manager end the transaction first, then marks the owning document of each
        /// operation's object. Example: operations on documents A, A, B mark A once and then B;
        /// only consecutive repeats are skipped, so A, B, A marks A twice, which merely refreshes
        /// its time.
        /// </summary>
        protected internal override void CommitTransaction(DataTransaction transaction) {
            base.CommitTransaction(transaction);
            DataDocument lastDoc = null;
            for (int i = 0; i < transaction.Operations.Length; i++) {
                DataOperation op = transaction.Operations[i];
                IDataDocumentContext documentContext = this.GetDataDocumentContext(op.Object);
                if (documentContext != null) {
                    DataDocument doc = documentContext.Document;
                    if (!ReferenceEquals(doc, lastDoc)) {
                        documentContext.MarkModified();
                        lastDoc = doc;
                    }
                }
            }
        }

        #region Protected

        protected virtual IDataDocumentContext CreateContext( DataDocument document ) {
            return new DataDocumentContext( this, document );
        }

        protected IDataDocumentContext GetDataDocumentContext( DataDocument document ) {
            return this.GetDataDocumentContext( document.RootObject );
        }

        protected IDataDocumentContext GetDataDocumentContext( DataObject obj ) {
            return obj.DataContext as IDataDocumentContext;
        }

        #endregion Protected
    }
}
