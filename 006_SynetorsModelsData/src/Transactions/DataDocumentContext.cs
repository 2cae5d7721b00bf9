/*
 * Extends attaching so that all objects of one document share a single DataDocumentContextState
 * holding the document and its last modification time in UTC. The public constructor creates that
 * state and CreateContext passes it on, so the context of any object reports and updates the same
 * document-wide time. Matches accepts only contexts of the same document and manager, so attaching
 * an object that already belongs to another document throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Synetors.Models.Data.Visitors;


namespace Synetors.Models.Data.Transactions {

    /// <summary>
    /// An AttachingContext that provides document dirty state events.
    /// </summary>
    internal class DataDocumentContext : AttachingContext, IDataDocumentContext {
        /// <summary>
        /// Shared by every context created from this one through CreateContext.
        /// </summary>
        private readonly DataDocumentContextState _state;

        public DataDocumentContext(
            DocumentTransactionManager manager,
            DataDocument document ) : this(		manager,
                                                new DataDocumentContextState(document) ) {
            
        }

        protected DataDocumentContext(
            ITransactionManager manager,
            DataDocumentContextState state ) : base( manager ) {
            _state = state;
        }

        public DataDocument Document {
            get {
                return _state.Document;
            }
        }

        public DateTime LastModificationTime {
            get {
                return this._state.LastModificationTime;
            }
        }

        protected DataDocumentContextState ContextState {
            get {
                return this._state;
            }
        }
        /// <summary>
        /// Attaches the document's root and, through the walk, everything persistent it reaches.
        /// </summary>
        public void Attach() {
            base.Attach( Document.RootObject );
        }

        public void Detach() {
            base.Detach( Document.RootObject );
        }

        public void MarkModified() {
            this._state.MarkModified();
        }

        protected override AttachingContext CreateContext() {
            // Handing over the same state, rather than creating a new one, keeps a single
            // modification time per document.
            return new DataDocumentContext( Manager, this._state );
        }

        protected override bool Matches( AttachingContext context ) {
            DataDocumentContext documentContext = context as DataDocumentContext;
            return ( documentContext != null &&
                     ReferenceEquals( Document, documentContext.Document ) &&
                     ReferenceEquals( Manager, documentContext.Manager ) );
        }


    }

    /// <summary>
    /// Created with the time set at construction, so a fresh document reports that instant until it
    /// is first marked modified.
    /// </summary>
    public class DataDocumentContextState {
        private readonly DataDocument _document;
        private DateTime _lastModificationTime;
        public DataDocumentContextState( DataDocument document ) {
            this._document = document;
            this.MarkModified();
        }

        public DataDocument Document {
            get {
                return this._document;
            }
        }

        public DateTime LastModificationTime {
            get {
                return this._lastModificationTime;
            }
        }

        public void MarkModified() {
            // UtcNow keeps the stored value independent of the local time zone.
            this._lastModificationTime = DateTime.UtcNow;
        }
    }
}
