using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
namespace Synetors.Models.Data.Visitors
{
    /// <summary>
    /// Implements a depth-first visitor for data model trees.
    /// </summary>
    public abstract class DepthFirstVisitorBase<TArgument>
    {
        /// <summary>
        /// Walks an object's property values and sends each back into VisitInternal, which is how
        /// the visit descends through properties.
        /// </summary>
        private readonly DepthFirstDataPropertyVisitor<TArgument> _dataPropertyVisitor;

        /// <summary>
        /// Initializes a new instance of the <see cref="DepthFirstVisitorBase&lt;TArgument&gt;"/> class.
        /// </summary>
        protected DepthFirstVisitorBase()
        {
            this._dataPropertyVisitor = new DepthFirstDataPropertyVisitor<TArgument>(this);
        }

        /// <summary>
        /// Starts a depth-first visit on the passed <see cref="DataObject"/> as the root and
        /// with the given argument.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/></param>
        /// <param name="argument">The argument.</param>
        /// <returns>The result returned by the visit; otherwise, <c>null</c>.</returns>
        public object Visit(DataObject obj, TArgument argument)
        {
            this.OnPrepareVisit(obj, argument);
            VisitorAction visitResult = this.VisitInternal(null, obj, argument);
            // Any action without a result, including Skip, gives null.
            return visitResult.IsResult ? visitResult.Result : null;
        }

        /// <summary>
        /// Invoked just before the start of a new <see cref="Visit"/>.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> being visited.</param>
        /// <param name="argument">The state class for the visitor.</param>
        protected virtual void OnPrepareVisit(DataObject obj, TArgument argument)
        {
        }

        /// <summary>
        /// Invoked on each <see cref="DataObject"/> and may return
        /// a non-null object via <see cref="VisitorAction.Return"/> to terminate the visit;
        /// otherwise, <see cref="VisitorAction.Continue"/>.
        /// </summary>
        /// <param name="property">The <see cref="DataProperty"/> that returned the passed <paramref name="obj"/>.</param>
        /// <param name="obj">The <see cref="DataObject"/> which was passed from a property on the previous
        /// <see cref="DataObject"/>.</param>
        /// <param name="argument">The state class for the visitor.</param>
        /// <returns>
        /// <para>Somewhat like a pull interface, we pass over one visit item at a time and 
        /// expect the result to be an indication of how to proceed.
        /// </para>
        /// <para>
        /// If the method returns something other than <see cref="VisitorAction.Continue"/>,
        /// we assume that it wishes to stop and we return that result to the initial caller
        /// of the visit. Otherwise, we keep going.
        /// </para>
        /// </returns>
        protected abstract VisitorAction OnVisit(DataProperty property, DataObject obj, TArgument argument);

        private VisitorAction VisitInternal(DataProperty property, DataObject obj, TArgument argument)
        {
            VisitorAction visitResult = this.OnVisit(property, obj, argument);
            // Only the Continue instance, compared by reference, lets the object be expanded. Any
            // other action is returned as is, without visiting the object's properties or items.
            if (object.ReferenceEquals(visitResult, VisitorAction.Continue))
            {
                visitResult = _dataPropertyVisitor.Visit(obj, argument);
                // Properties are visited before collection items; a result from either stops the
                // walk.
                if (!visitResult.IsResult)
                {
                    IDataCollection collection = obj as IDataCollection;
                    if (collection != null)
                    {
                        // Collections are read through IList, so each IDataCollection reached here
                        // must also implement IList. Items that are not DataObject are passed
                        // over. Items are reported with the property that held the collection.
                        IList items = (IList)collection;
                        for (int i = 0; i < items.Count; i++)
                        {
                            DataObject dataObject = items[i] as DataObject;
                            if (dataObject != null)
                            {
                                visitResult = this.VisitInternal(property, dataObject, argument);
                                if (visitResult.IsResult)
                                    break;
                            }
                        }
                    }
                }
            }
            return visitResult;
        }

        private class DepthFirstDataPropertyVisitor<TVisitorArgument> : DataObjectPropertiesVisitor<TVisitorArgument>
        {
            private readonly DepthFirstVisitorBase<TVisitorArgument> _visitor;

            public DepthFirstDataPropertyVisitor(DepthFirstVisitorBase<TVisitorArgument> visitor)
            {
                this._visitor = visitor;
            }

            protected override VisitorAction OnVisit(DataProperty property, DataObject obj, TVisitorArgument argument)
            {
                // Null property values are passed over without calling the visitor. Recursion
                // depth grows with the depth of the tree.
                return obj == null ? VisitorAction.Continue : this._visitor.VisitInternal(property, obj, argument);
            }
        }
    }
}
