/*
 * Breadth-first traversal of a DataObject graph built on serialization.
 * DataObjectPropertiesVisitor finds an object's DataObject values by writing the object through
 * DataSerializer.Write with a writer that drops primitive values and hands each DataObject to
 * OnVisit. BreadthFirstVisitorBase calls its own OnVisit for each dequeued object and, on
 * Continue, uses that property visitor to queue the object's values and then the items of a
 * collection object; Skip prunes, and any other action ends the visit with its Result.
 * BreadthFirstVisitor adapts a delegate to this scheme.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace Synetors.Models.Data.Visitors {

    /// <summary>
    /// Visits a <see cref="DataObject"/> and its descendants in breadth first order.
    /// </summary>
    public abstract class BreadthFirstVisitorBase<TArgument> {

        /// <summary>
        /// Has no fields, so one shared instance per closed generic type serves every visit; the
        /// queue travels as the argument.
        /// </summary>
        private static readonly QueueDataObjectVisitor _queueDataObjectsVisitor = new QueueDataObjectVisitor();

        #region Protected Methods

        /// <summary>
        /// Called for each visited data object.
        /// </summary>
        /// <param name="obj">The data object.</param>
        /// <param name="argument"></param>
        /// <returns>Whether to visit the children of <paramref name="obj"/>, skip them or stop with a result.</returns>
        protected abstract VisitorAction OnVisit( DataObject obj, TArgument argument );

        /// <summary>
        /// Called once before the visit starts.
        /// </summary>
        protected virtual void OnPrepareVisit( DataObject obj, TArgument argument ) {
        }

        #endregion Protected Methods

        #region Methods

        /// <summary>
        /// Visits a <see cref="DataObject"/> and its descendants.
        /// </summary>
        /// <param name="obj">The data object to visit.</param>
        /// <returns>The visit result, or null if visiting completed without a result.</returns>
        public object Visit( DataObject obj, TArgument argument ) {
            // Preparation runs once for the root, before any object is visited.
            this.OnPrepareVisit( obj, argument );
            return this.VisitInternal( obj, argument );
        }

        private object VisitInternal( DataObject obj, TArgument argument ) {
            // A fresh queue per call, so its entry pool is reused only within one visit.
            CollectionQueue queue = new CollectionQueue();
            queue.Enqueue( obj );
            while( !queue.IsEmpty ) {
                DataObject current = queue.Dequeue();
                // Collection items that are null or not DataObject values come out as null and are
                // passed over.
                if( current == null ) {
                    continue;
                }
                VisitorAction action = this.OnVisit( current, argument );
                // Actions are compared by reference, so only the shared Skip and Continue
                // instances prune or descend; any other action is taken as a result.
                if( ReferenceEquals( action, VisitorAction.Skip ) ) {
                    continue;
                }
                if( ReferenceEquals( action, VisitorAction.Continue ) ) {
                    _queueDataObjectsVisitor.Visit( current, queue );
                    // Example: root R has children C, a collection holding x and y with its own
                    // property child p, and A. After R the queue is C, A; visiting C queues p
                    // behind A and makes C's items current, so the order continues x, y, A, p.
                    queue.EnqueueItems( current );
                }
                else {
                    // The first result action stops the walk; objects still queued are not
                    // visited.
                    return action.Result;
                }
            }
            // Null means the walk ran out of objects without any OnVisit returning a result.
            return null;
        }

        #endregion Methods

        #region QueueDataObjectVisitor Class

        private class QueueDataObjectVisitor : DataObjectPropertiesVisitor<CollectionQueue> {
            /// <summary>
            /// Always continues, so every non-null DataObject value of the visited object is
            /// queued.
            /// </summary>
            protected override VisitorAction OnVisit( DataProperty property, DataObject obj, CollectionQueue queue ) {
                if( obj != null ) {
                    queue.Enqueue( obj );
                }
                return VisitorAction.Continue;
            }
        }

        #endregion QueueDataObjectVisitor Class

        #region CollectionQueue Class

        /// <summary>
        /// FIFO queue of data objects. When the children of a dequeued non-empty collection are to be
        /// visited, its items are returned in index order before the rest of the linked queue, instead
        /// of each item being queued as an entry.
        /// </summary>
        private class CollectionQueue {
            private Entry _first;
            private Entry _last;
            private IDataCollection _currentCollection;
            private int _currentIndex;
            private Entry _entryPool;

            /// <summary>
            /// Empty only when no linked entries remain and the current collection, if any, has
            /// been read to its end.
            /// </summary>
            public bool IsEmpty {
                get {
                    return this._first == null &&
                           ( this._currentCollection == null ||
                             ( ( System.Collections.ICollection )this._currentCollection ).Count == this._currentIndex );
                }
            }

            public void Enqueue( DataObject item ) {
                if( this._first == null ) {
                    this._first = this.Get( item );
                    this._last = this._first;
                    return;
                }
                this._last.Next = this.Get( item );
                this._last = this._last.Next;
            }

            public DataObject Dequeue() {
                // Items of the current collection are served before linked entries; after the last
                // one the cursor resets, so IsEmpty and EnqueueItems see no current collection.
                if( this._currentCollection != null ) {
                    DataObject item = ( ( System.Collections.IList )this._currentCollection )[ this._currentIndex ] as DataObject;
                    this._currentIndex++;
                    if( this._currentIndex == ( ( System.Collections.ICollection )this._currentCollection ).Count ) {
                        this._currentCollection = null;
                        this._currentIndex = 0;
                    }
                    return item;
                }

                // Callers check IsEmpty first, so with no current collection a head entry exists
                // here.
                DataObject obj = this._first.Object;
                // The released entry goes to the pool, and the tail is cleared once the list
                // empties so that Enqueue starts a new list.
                this._first = this.Release( this._first );
                if( this._first == null ) {
                    this._last = null;
                }

                return obj;
            }

            /// <summary>
            /// Queues the items of a non-empty collection whose children are to be visited.
            /// </summary>
            public void EnqueueItems( DataObject obj ) {
                IDataCollection collection = obj as IDataCollection;
                if( collection != null && ( ( System.Collections.ICollection )collection ).Count > 0 ) {
                    // Only one collection can be read in place at a time; when a collection item
                    // is itself a non-empty collection whose children are wanted, its items are
                    // queued as linked entries instead.
                    if( this._currentCollection == null ) {
                        this._currentCollection = collection;
                        this._currentIndex = 0;
                    }
                    else {
                        foreach( object item in ( System.Collections.IEnumerable )collection ) {
                            this.Enqueue( item as DataObject );
                        }
                    }
                }
            }

            private Entry Release( Entry entry ) {
                Entry next = entry.Next;
                // Clearing Object keeps pooled entries from holding visited objects alive.
                entry.Next = this._entryPool;
                entry.Object = null;
                this._entryPool = entry;
                return next;
            }

            private Entry Get( DataObject item ) {
                Entry entry;
                if( this._entryPool == null ) {
                    entry = new Entry();
                }
                else {
                    entry = this._entryPool;
                    this._entryPool = this._entryPool.Next;
                    // Unlinks the reused entry from the pool so it cannot drag other pooled
                    // entries into the queue.
                    entry.Next = null;
                }
                entry.Object = item;
                return entry;
            }

            private class Entry {
                public Entry Next { get; set; }
                public DataObject Object { get; set; }
            }
        }

        #endregion CollectionQueue Class
    }

    /// <summary>
    /// Visits data objects and data properties of <see cref="DataObject"/>.
    /// </summary>
    public abstract class DataObjectPropertiesVisitor<TArgument> {

        #region Protected Methods

        /// <summary>
        /// Always called when a data object is visited.
        /// </summary>
        /// <param name="property">The data property.</param>
        /// <param name="obj">The data object.</param>
        /// <param name="argument"></param>
        /// <returns>Whether to visit the children of <paramref name="obj"/>.</returns>
        protected abstract Visitors.VisitorAction OnVisit( DataProperty property, DataObject obj, TArgument argument );

        #endregion Protected Methods

        #region Methods

        /// <summary>
        /// Visits a <see cref="DataObject"/>.
        /// </summary>
        /// <param name="obj">The data object to visit.</param>
        /// <returns>The last visitor action.</returns>
        public VisitorAction Visit( DataObject obj, TArgument argument ) {
            // A new writer per call holds the argument and the running action, so the visitor
            // itself keeps no state between calls.
            VisitorWriter<TArgument> visitor = new VisitorWriter<TArgument>( this, argument );
            Serialization.DataSerializer.Write( visitor, obj );
            return visitor.Action;
        }
        #endregion Methods

        #region VisitorWriter Class

        private class VisitorWriter<TVisitorArgument> : Serialization.IDataPropertyWriter {

            private readonly DataObjectPropertiesVisitor<TVisitorArgument> _visitor;
            private readonly TVisitorArgument _argument;
            private VisitorAction _action;

            #region Constructors

            public VisitorWriter( DataObjectPropertiesVisitor<TVisitorArgument> visitor, TVisitorArgument argument ) {
                this._visitor = visitor;
                this._argument = argument;
                this._action = VisitorAction.Continue;
            }

            #endregion Constructors
            #region Properties

            /// <summary>
            /// Continue if no DataObject value was written, otherwise the last action OnVisit
            /// returned.
            /// </summary>
            public VisitorAction Action {
                get {
                    return _action;
                }
            }

            #endregion Properties

            #region IDataPropertyWriter Members

            /// <summary>
            /// Primitive values carry no child objects and are dropped.
            /// </summary>
            public void WriteBool(DataProperty property, bool value) {
            }

            public void WriteByte(DataProperty property, byte value) {
            }

            public void WriteByteArray(DataProperty property, byte[] buffer) {
            }

            public void WriteByteArray(DataProperty property, byte[] buffer, int offset, int count) {
            }

            public void WriteChar(DataProperty property, char value) {
            }

            public void WriteDataObject(DataProperty property, DataObject obj) {
                // Once OnVisit returns a result, later values are not visited, so that result is
                // what Visit returns; Skip and Continue let the next value through.
                if( this._action.IsResult == false ) {
                    this._action = this._visitor.OnVisit( property, obj, this._argument );
                }
            }

            public void WriteDateTime(DataProperty property, DateTime value) {
            }

            public void WriteDecimal(DataProperty property, decimal value) {
            }

            public void WriteDouble(DataProperty property, double value) {
            }

            public void WriteEnum(DataProperty property, int value, bool flags) {
            }

            public void WriteFloat(DataProperty property, float value) {
            }

            public void WriteGuid(DataProperty property, Guid value) {
            }

            public void WriteInt(DataProperty property, int value) {
            }

            public void WriteLong(DataProperty property, long value) {
            }

            /// <summary>
            /// Values written as plain objects are visited only when they are DataObject instances.
            /// </summary>
            public void WriteObject(DataProperty property, object obj) {
                DataObject dataObj = obj as DataObject;
                if (dataObj != null) {
                    this.WriteDataObject(property, dataObj);
                }
            }

            public void WriteShort(DataProperty property, short value) {
            }

            public void WriteString(DataProperty property, string value) {
            }

            #endregion IDataPropertyWriter Members
        }
        #endregion VisitorWriter Class
    }

    /// <summary>
    /// Breadth-first visitor whose per-object decision comes from a delegate given at construction.
    /// </summary>
    public class BreadthFirstVisitor<TArgument> : Visitors.BreadthFirstVisitorBase<TArgument> {
        private readonly Func<DataObject, TArgument, VisitorAction> _func;

        public BreadthFirstVisitor( Func<DataObject, TArgument, VisitorAction> func ) {
            this._func = func;
        }

        protected override VisitorAction OnVisit( DataObject obj, TArgument argument ) {
            return this._func( obj, argument );
        }
    }
}
