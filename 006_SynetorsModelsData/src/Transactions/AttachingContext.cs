/*
 * Gives every DataObject reached from an attached root its own context, counting how many
 * references reach it so that an object shared by several owners stays attached until the last one
 * lets go. Attach and Detach walk the object graph with a callback, and the walk descends only
 * into objects that were newly attached or whose count dropped to zero, because objects already
 * counted bring their subgraph with them. The Notify overrides keep the graph in step as property
 * values and collection items change, after the base context has recorded the change. Calculated
 * and non-persistent properties are left out of all of this.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Synetors.Models.Data.Visitors;


namespace Synetors.Models.Data.Transactions {
    internal class AttachingContext : TransactionContext {
        /// <summary>
        /// Number of references through which this object is currently reached from attached
        /// owners; each object has its own context, so the count is per object.
        /// </summary>
        private int _referenceCount;

        public AttachingContext( ITransactionManager manager ) : base( manager ) {

        }

        internal int ReferenceCount {
            get {
                return _referenceCount;
            }
            private set {
                _referenceCount = value;
            }
        }
        /// <summary>
        /// Returns false without counting anything when the object already has a context of the
        /// same manager; this check compares managers rather than calling Matches, so a root
        /// already attached under this manager is accepted here even if Matches would reject it.
        /// </summary>
        public bool Attach( DataObject obj ) {
            AttachingContext context = obj.DataContext as AttachingContext;
            if ( context != null && context.Manager == this.Manager ) {
                // Already attached.
                return false;
            }
            this.AttachInternal( obj );
            return true;
        }

        public void Detach( DataObject obj ) {
            // An object with no context was never attached, so there is nothing to count down.
            if ( obj.DataContext == null ) {
                return;
            }
            DataVisitor.Visit( obj, new Func<DataProperty, DataObject, VisitorAction>( DetachChild ) );
        }

        /// <summary>
        /// Runs the base notification first, then releases the old value's subgraph and attaches
        /// the new one; assigning an object already attached elsewhere under the same manager only
        /// raises its count.
        /// </summary>
        public override void NotifySetPropertyValue<T>( DataObject obj, DataProperty property, T oldValue, T newValue ) {
            if ( IgnoreProperty( property ) ) {
                return;
            }
            base.NotifySetPropertyValue( obj, property, oldValue, newValue );
            DataObject oldObj = oldValue as DataObject;
            if ( oldObj != null ) {
                Detach( oldObj );
            }
            DataObject newObj = newValue as DataObject;
            if ( newObj != null ) {
                this.AttachInternal( newObj );
            }
        }

        /// <summary>
        /// A newly created collection is itself a DataObject node, so attaching it gives it, and
        /// anything it already holds, a context.
        /// </summary>
        public override void NotifyCollectionCreated( DataObject obj, DataProperty property, IDataCollection collection ) {
            if ( IgnoreProperty( property ) ) {
                return;
            }
            base.NotifyCollectionCreated( obj, property, collection );
            DataObject dataObject = collection as DataObject;
            if ( dataObject != null ) {
                this.AttachInternal( dataObject );
            }
        }

        public override void NotifyCollectionChanged( IDataCollection collection,
                                                      object oldItem,
                                                      int oldStartingIndex,
                                                      bool oldItemArray,
                                                      object newItem,
                                                      int newStartingIndex,
                                                      bool newItemArray ) {
            if ( IgnoreProperty( collection.OwnerProperty ) ) {
                return;
            }

            base.NotifyCollectionChanged( collection, oldItem, oldStartingIndex, oldItemArray, newItem, newStartingIndex, newItemArray );
            // New items are attached before old ones are detached: when a move reports the same
            // object as both, its count goes 1 to 2 to 1 and it stays attached, while the reverse
            // order would drop it to zero, clear its context and run OnDetached and OnAttached
            // across its whole subgraph.
            if( newItem != null ) {
                if( newItemArray ) {
                    // Array payloads carry several items at once; entries that are not DataObject
                    // values are passed over.
                    foreach( object item in ( object[] )newItem ) {
                        DataObject dataItem = item as DataObject;
                        if( dataItem != null ) {
                            this.AttachInternal( dataItem );
                        }
                    }
                }
                else {
                    DataObject dataItem = newItem as DataObject;
                    if( dataItem != null ) {
                        this.AttachInternal( dataItem );
                    }
                }
            }

            if( oldItem != null ) {
                if( oldItemArray ) {
                    foreach( object item in ( object[] )oldItem ) {
                        DataObject dataItem = item as DataObject;
                        if( dataItem != null ) {
                            this.Detach( dataItem );
                        }
                    }
                }
                else {
                    DataObject dataItem = oldItem as DataObject;
                    if( dataItem != null ) {
                        this.Detach( dataItem );
                    }
                }
            }
        }

        /// <summary>
        /// Supplies the context given to each newly reached object; overrides let all objects of
        /// one graph share extra state.
        /// </summary>
        protected virtual AttachingContext CreateContext() {
            return new AttachingContext( Manager );
        }

        /// <summary>
        /// Hook called after an object receives its context, with the property through which it was
        /// reached, or null for the root of the walk.
        /// </summary>
        protected virtual void OnAttached( DataProperty property, DataObject obj ) {
            // do nothing
        }

        protected virtual void OnDetached( DataProperty property, DataObject obj ) {
            // do nothing
        }

        /// <summary>
        /// Decides whether an object's existing context belongs to this graph; a mismatch makes
        /// AttachChild throw.
        /// </summary>
        protected virtual bool Matches( AttachingContext context ) {
            return context.Manager == this.Manager;
        }

        private void AttachInternal( DataObject obj ) {
            DataVisitor.Visit( obj, new Func<DataProperty, DataObject, VisitorAction>( AttachChild ) );
        }

        /// <summary>
        /// Per-object callback of the attach walk. Example: an object reached through two
        /// persistent properties is first given a new context with count 1 and its children are
        /// walked; the second time its context matches, the count becomes 2 and its children are
        /// skipped, so they are counted only once.
        /// </summary>
        private VisitorAction AttachChild( DataProperty property, DataObject obj ) {
            if ( IgnoreProperty( property ) ) {
                return VisitorAction.Skip;
            }

            AttachingContext context;
            if ( obj.DataContext != null ) {
                context = obj.DataContext as AttachingContext;
                if ( context == null || !Matches( context ) ) {
                    // An object owned by a foreign context, or by one that fails Matches, cannot
                    // join this graph.
                    throw new InvalidOperationException(
                        SR.ObjectAlreadyAssociatedWithAContext(
                            obj.GetType().Name,
                            property != null ? property.Name : "<root>" ) );
                }
                ++context.ReferenceCount;
                return VisitorAction.Skip;
            }

            context = this.CreateContext();
            ++context.ReferenceCount;
            obj.DataContext = context;
            this.OnAttached( property, obj );
            return VisitorAction.Continue;
        }

        /// <summary>
        /// Per-object callback of the detach walk: objects of another manager are left alone, and
        /// an object's children are released only when its own count reaches zero, mirroring
        /// AttachChild's rule of counting children once.
        /// </summary>
        private VisitorAction DetachChild( DataProperty property, DataObject obj ) {
            if( IgnoreProperty( property ) ) {
                return VisitorAction.Skip;
            }

            AttachingContext context = obj.DataContext as AttachingContext;
            if( context == null || context.Manager != this.Manager ) {
                return VisitorAction.Skip;
            }

            // Example: with a count of 2, one removal leaves 1 and the object stays attached
            // together with its subgraph.
            if( --context.ReferenceCount == 0 ) {
                obj.DataContext = null;
                this.OnDetached( property, obj );
                return VisitorAction.Continue;
            }

            return VisitorAction.Skip;
        }

        /// <summary>
        /// A null property stands for the root of a walk and is never ignored.
        /// </summary>
        private bool IgnoreProperty( DataProperty property ) {
            return ( property != null ?
                        property.IsCalculated || !property.IsPersistent :
                        false );
        }

        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "It defines an invariant." )]
        private void QueueCountInvariant() {
        }
    }
}
