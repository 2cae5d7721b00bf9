using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Synetors.Models.Data.Visitors
{
    /// <summary>
    /// Provides support for traversing the data model.
    /// </summary>
    /// <remarks>
    /// <para>Provides depth-first and breadth-first visitors for data model trees. The function and search visitors
    /// will not return the same <see cref="DataObject"/> instance more than once if the tree contains loops.</para>
    /// </remarks>
    public static class DataVisitor
    {
        /// <summary>
        /// The caller's function travels as the visit argument, so one shared instance serves every
        /// call.
        /// </summary>
        private static DepthFirstVisitor<Func<DataProperty, DataObject, VisitorAction>> _NoArgumentsDepthFirstVisitor = 
            new DepthFirstVisitor<Func<DataProperty, DataObject, VisitorAction>>(OnNoArgumentVisitorVisit);
        private static BreadthFirstVisitor<Func<DataObject, VisitorAction>> _NoArgumentsBreadthFirstVisitor =
            new BreadthFirstVisitor<Func<DataObject, VisitorAction>>(OnNoArgumentVisitorVisit);
        /// <summary>
        /// Turns a predicate into a Return on the first match.
        /// </summary>
        private static BreadthFirstVisitor<Func<DataObject, Boolean>> _SearchVisitor =
            new BreadthFirstVisitor<Func<DataObject, Boolean>>(OnSearchVisitorVisit);

        /// <summary>
        /// Visits the specified <see cref="DataObject"/> instance.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> instance to start the visit on.</param>
        /// <param name="selector">The function used to determine if the visited <see cref="DataObject"/> should be
        /// passed on to <paramref name="function"/>.</param>
        /// <param name="function">The action to invoke for each selected <see cref="DataObject"/>.</param>
        /// <remarks>
        /// <p>Duplicates nodes are not visited more than once.</p>
        /// </remarks>
        public static void Visit(DataObject obj, Func<DataProperty, DataObject, Boolean> selector, Action<DataObject> function)
        {
            // Tracks objects already seen, so each reaches the selector once and loops in the tree
            // end.
            HashSet<DataObject> visited = new HashSet<DataObject>();
            _NoArgumentsDepthFirstVisitor.Visit(obj, (DataProperty property, DataObject item) =>
            {
                // Skip is not Continue, so a repeated object is not expanded again. It carries no
                // result, so the visit goes on with its siblings.
                if (!visited.Add(item))
                    return VisitorAction.Skip;
                // The selector only decides whether function runs; unselected objects are still
                // expanded.
                if (selector(property, item))
                    function(item);
                return VisitorAction.Continue;
            });
        }

        /// <summary>
        /// Calls the passed <see cref="DepthFirstVisitor&lt;DataVisitorPropertyFunction&gt;"/> with the <see cref="DataObject"/> instance on which the visit methods were called.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> on which to invoke the visitor.</param>
        /// <param name="function">The <see cref="DataVisitorFunction"/> to call with each <see cref="DataObject"/>.</param>
        /// <returns>
        /// An object passed back by the <see cref="DataVisitorFunction"/>, which may be null.
        /// </returns>
        /// <remarks>
        /// <p>Performs a depth-first search withing the object model such that each object's properies are expanded along the way.
        /// The depth-first visit stops at the first non-null visit return value. The function is not called more than once.</p>
        /// </remarks>
        public static object Visit(DataObject obj, Func<DataProperty, DataObject, VisitorAction> function)
        {
            // There is no visited set here; the function chooses to descend, skip or stop. The
            // return value is the Result of the first Return action, or null.
            return _NoArgumentsDepthFirstVisitor.Visit(obj, function);
        }

        /// <summary>
        /// Calls the passed <see cref="DepthFirstVisitor&lt;DataVisitorPropertyFunction&gt;"/> with the <see cref="DataObject"/> instance on which the visit methods were called.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> on which to invoke the visitor.</param>
        /// <param name="function">The <see cref="DataVisitorFunction"/> to call with each <see cref="DataObject"/>.</param>
        /// <returns>
        /// An object passed back by the <see cref="DataVisitorFunction"/>, which may be null.
        /// </returns>
        /// <remarks>
        /// <p>Performs a depth-first search withing the object model such that each object's properies are expanded along the way.
        /// The depth-first visit stops at the first non-null visit return value. The function is not called more than once.</p>
        /// </remarks>
        public static object DepthFirstVisit (DataObject obj, Func<DataProperty, DataObject, VisitorAction> function)
        {
            // Same traversal as Visit above.
            return _NoArgumentsDepthFirstVisitor.Visit(obj, function);
        }

        /// <summary>
        /// Calls the passed <see cref="BreadthFirstVisitor&lt;Func&lt;DataObject, TArgument, Object&gt;&gt;"/> with the <see cref="DataObject"/> instance on which the visit methods were called.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> on which to invoke the visitor.</param>
        /// <param name="argument">The argument to pass to the function.</param>
        /// <param name="function">The argument of type <see cref="Func&lt;DataObject, TArgument, VisitorAction&gt;"/> to call with each <see cref="DataObject"/>.</param>
        /// <returns>
        /// A valid <c>TResult</c> if the return value of the function was not null; otherwise, <c>default(TResult)</c>.
        /// </returns>
        /// <remarks>
        /// <p>Performs a breadth-first search within the object model such that each object's properies are expanded along the way.
        /// The breadth-first visit stops at the first non-null visit return value. The function is not called more than once.</p>
        /// </remarks>
        public static TResult BreadthFirstVisit<TArgument, TResult>(DataObject obj, TArgument argument, Func<DataObject, TArgument, VisitorAction> function)
        {
            // A new visitor is built per call, because this function takes an extra argument that
            // the shared visitors do not.
            BreadthFirstVisitor<TArgument> visitor = new BreadthFirstVisitor<TArgument>(function);
            // A visit without a result casts null, which throws for a non-nullable value-type
            // TResult.
            return (TResult)visitor.Visit(obj, argument);
        }

        /// <summary>
        /// Calls the passed <see cref="BreadthFirstVisitor&lt;DataVisitorFunction&gt;"/> with the <see cref="DataObject"/> instance on which the visit methods were called.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> on which to invoke the visitor.</param>
        /// <param name="function">The <see cref="Func&lt;DataObject, VisitorAction&gt;"/> to call with each <see cref="DataObject"/>.</param>
        /// <returns>
        /// A valid <c>TResult</c> if the return value of the function was not null; otherwise, <c>default(TResult)</c>.
        /// </returns>
        /// <remarks>
        /// <p>Performs a breadth-first search within the object model such that each object's properies are expanded along the way.
        /// The breadth-first visit stops at the first non-null visit return value. The function is not called more than once.</p>
        /// </remarks>
        public static TResult BreadthFirstVisit<TResult>(DataObject obj, Func<DataObject, VisitorAction> function)
        {
            // As above, a visit without a result needs a TResult that can hold null.
            return (TResult)_NoArgumentsBreadthFirstVisitor.Visit(obj, function);
        }

        /// <summary>
        /// Calls the passed <see cref="BreadthFirstVisitor&lt;DataVisitorFunction&gt;"/> with the <see cref="DataObject"/> instance on which the visit methods were called.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> on which to invoke the visitor.</param>
        /// <param name="function">The <see cref="Func&lt;DataObject, VisitorAction&gt;"/> to call with each <see cref="DataObject"/>.</param>
        /// <remarks>
        /// <p>Performs a breadth-first search within the object model such that each object's properies are expanded along the way.
        /// The function is not called more than once. Returning VisitorAction.Return from the function is the same as VisitorAction.Continue.</p>
        /// </remarks>
        public static void BreadthFirstVisit(DataObject obj, Func<DataObject, VisitorAction> function)
        {
            // Any result from the function is dropped.
            _NoArgumentsBreadthFirstVisitor.Visit(obj, function);
        }

        /// <summary>
        /// Calls the passed <see cref="BreadthFirstVisitor&lt;Func&lt;DataObject, Boolean&gt;&gt;"/> with the <see cref="DataObject"/> instance on which the visit methods were called.
        /// </summary>
        /// <param name="obj">The <see cref="DataObject"/> on which to invoke the visitor.</param>
        /// <param name="predicate">The <see cref="Func&lt;DataObject, Boolean&gt;"/> to call with each <see cref="DataObject"/>.</param>
        /// <returns>
        /// A valid <typeparamref cref="TResult"/> if the return value of the function is a valid
        /// instance; otherwise, null.
        /// </returns>
        /// <remarks>
        /// <p>Performs a breadth-first search within the object model such that each object's properies are expanded along the way.
        /// The breadth-first visit stops at the first non-null visit return value. The function is not called more than once.</p>
        /// </remarks>
        public static TResult BreadthFirstSearch<TResult>(DataObject obj, Func<DataObject, Boolean> predicate) where TResult : DataObject
        {
            // Returns the first matching object in breadth-first order, or null. A match that is
            // not a TResult makes the cast throw, so the predicate should accept only TResult
            // instances.
            return (TResult)_SearchVisitor.Visit(obj, predicate);
        }

        /// <summary>
        /// Unpacks the caller's function passed as the visit argument.
        /// </summary>
        private static VisitorAction OnNoArgumentVisitorVisit(DataProperty property, DataObject obj, Func<DataProperty, DataObject, VisitorAction> function)
        {
            return function(property, obj);
        }

        private static VisitorAction OnNoArgumentVisitorVisit(DataObject obj, Func<DataObject, VisitorAction> function)
        {
            return function(obj);
        }

        private static VisitorAction OnSearchVisitorVisit(DataObject obj, Func<DataObject, Boolean> predicate)
        {
            // A match becomes the visit result; otherwise the search continues.
            return predicate(obj) ? VisitorAction.Return(obj) : VisitorAction.Continue;
        }
    }
}
