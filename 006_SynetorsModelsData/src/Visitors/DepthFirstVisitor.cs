using System;
using System.ComponentModel;
namespace Synetors.Models.Data.Visitors
{
    /// <summary>
    /// Implements a depth-first visitor for data model trees.
    /// </summary>
    public class DepthFirstVisitor<TArgument> : DepthFirstVisitorBase<TArgument>
    {
        /// <summary>
        /// Called with the property that led to the object, the object itself and the visit
        /// argument.
        /// </summary>
        private readonly Func<DataProperty, DataObject, TArgument, VisitorAction> _func;

        /// <summary>
        /// Initializes a new instance of the <see cref="DepthFirstVisitor&lt;TArgument&gt;"/> class.
        /// </summary>
        public DepthFirstVisitor(Func<DataProperty, DataObject, TArgument, VisitorAction> func)
        {
            this._func = func;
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
        protected override VisitorAction OnVisit(DataProperty property, DataObject obj, TArgument argument)
        {
            // A null object continues without calling the function, so the function never receives
            // null.
            return obj == null ? VisitorAction.Continue : this._func(property, obj, argument);
        }
    }
}
