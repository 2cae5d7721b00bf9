/*
 * Builds a filtered, sorted items binding from four delegates. On each evaluation, GetArrangement
 * asks the two factory delegates for a comparison and a filter and wraps them in a new
 * Arrangement, which the base binding uses through the untyped SourceItemsArrangement API. The
 * second constructor turns fixed delegates into factories that ignore the evaluation. A missing
 * factory leaves the matching Arrangement field null. Matches then accepts every item and Compare
 * returns 0. Unlike the base class, GetArrangement here returns an Arrangement even when both
 * factories are null.
 */
using System;
using System.Collections;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Keeps the items of a target list equal to the (converted) items of a source collection
    /// that pass a filter, sorted by a comparison.
    /// </summary>
    internal class SourceItemsSortedBindingDefinition<TSource, TTarget, TSourceItem> : SourceItemsDefinition
    {
        #region Fields

        private readonly Func<TSource, DataEvaluation, IEnumerable> _getSourceCollection;
        private readonly Func<TTarget, DataEvaluation, IList> _getTargetCollection;
        /// <summary>
        /// Called once per GetArrangement call. The comparison it returns can depend on the
        /// evaluation, for example on its settings. Null means no sorting.
        /// </summary>
        private readonly Func<DataEvaluation, Func<TSourceItem, TSourceItem, int>> _getSortComparison;
        /// <summary>
        /// Like the comparison factory, this is called per GetArrangement call. Null means every
        /// item matches.
        /// </summary>
        private readonly Func<DataEvaluation, Func<TSourceItem, DataEvaluation, bool>> _getMatchFilter;

        #endregion

        #region Constructors

        /// <summary>
        /// Definition whose comparison and filter are made by each evaluation; either may be null.
        /// </summary>
        public SourceItemsSortedBindingDefinition(
            Func<TSource, DataEvaluation, IEnumerable> getSourceCollection,
            Func<TTarget, DataEvaluation, IList> getTargetCollection,
            Func<DataEvaluation, Func<TSourceItem, TSourceItem, int>> getSortComparison,
            Func<DataEvaluation, Func<TSourceItem, DataEvaluation, bool>> getMatchFilter,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
            : base(converter, itemBindings)
        {
            _getSourceCollection = getSourceCollection;
            _getTargetCollection = getTargetCollection;
            _getSortComparison = getSortComparison;
            _getMatchFilter = getMatchFilter;
        }

        /// <summary>
        /// Definition with a fixed comparison and filter; either may be null.
        /// </summary>
        public SourceItemsSortedBindingDefinition(
            Func<TSource, DataEvaluation, IEnumerable> getSourceCollection,
            Func<TTarget, DataEvaluation, IList> getTargetCollection,
            Func<TSourceItem, TSourceItem, int> sortComparison,
            Func<TSourceItem, DataEvaluation, bool> matchFilter,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
            : this(
                getSourceCollection,
                getTargetCollection,
                sortComparison != null ? (Func<DataEvaluation, Func<TSourceItem, TSourceItem, int>>)(e => sortComparison) : null,
                matchFilter != null ? (Func<DataEvaluation, Func<TSourceItem, DataEvaluation, bool>>)(e => matchFilter) : null,
                converter,
                itemBindings)
        {
        }

        #endregion

        #region Methods

        internal override IEnumerable GetSourceCollection(object source, DataEvaluation evaluation)
        {
            return _getSourceCollection((TSource)source, evaluation);
        }

        internal override IList GetTargetCollection(object target, DataEvaluation evaluation)
        {
            return _getTargetCollection((TTarget)target, evaluation);
        }

        internal override SourceItemsArrangement GetArrangement(DataEvaluation evaluation)
        {
            // A new Arrangement per call keeps one evaluation's comparison and filter from being
            // reused in another.
            return new Arrangement(
                _getSortComparison != null ? _getSortComparison(evaluation) : null,
                _getMatchFilter != null ? _getMatchFilter(evaluation) : null);
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Casts the untyped items to TSourceItem before calling the typed delegates. An item of
        /// another type makes the cast throw.
        /// </summary>
        private class Arrangement : SourceItemsArrangement
        {
            private readonly Func<TSourceItem, TSourceItem, int> _comparison;
            private readonly Func<TSourceItem, DataEvaluation, bool> _filter;

            public Arrangement(Func<TSourceItem, TSourceItem, int> comparison, Func<TSourceItem, DataEvaluation, bool> filter)
            {
                _comparison = comparison;
                _filter = filter;
            }

            public override bool Matches(object item, DataEvaluation evaluation)
            {
                // With the filter x => x > 0 and the items 3, -1 and 5, Matches returns true for 3
                // and 5 and false for -1.
                return _filter == null || _filter((TSourceItem)item, evaluation);
            }

            /// <summary>
            /// With the comparison (a, b) =&gt; a - b, Compare(2, 7) returns -5.
            /// </summary>
            public override int Compare(object item1, object item2)
            {
                // Without a comparison every item ranks equal, and the source order is kept.
                return _comparison != null ? _comparison((TSourceItem)item1, (TSourceItem)item2) : 0;
            }
        }

        #endregion
    }
}
