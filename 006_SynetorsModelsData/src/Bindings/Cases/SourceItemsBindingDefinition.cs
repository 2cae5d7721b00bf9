/*
 * Stores two delegates that find the source collection and the target list. It leaves the
 * converter, the item bindings, the mode, binding creation and the refresh to
 * SourceItemsDefinition. GetArrangement is not overridden, so it returns null.
 */
using System;
using System.Collections;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Keeps the items of a target list equal to the (converted) items of a source collection, in
    /// source order.
    /// </summary>
    internal class SourceItemsBindingDefinition<TSource, TTarget> : SourceItemsDefinition
    {
        #region Fields

        /// <summary>
        /// Called with the relation's source cast to TSource. The returned sequence supplies the
        /// items in source order.
        /// </summary>
        private readonly Func<TSource, DataEvaluation, IEnumerable> _getSourceCollection;
        private readonly Func<TTarget, DataEvaluation, IList> _getTargetCollection;

        #endregion

        #region Constructors

        public SourceItemsBindingDefinition(
            Func<TSource, DataEvaluation, IEnumerable> getSourceCollection,
            Func<TTarget, DataEvaluation, IList> getTargetCollection,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
            : base(converter, itemBindings)
        {
            _getSourceCollection = getSourceCollection;
            _getTargetCollection = getTargetCollection;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The cast throws InvalidCastException when the relation's source is not a TSource.
        /// </summary>
        internal override IEnumerable GetSourceCollection(object source, DataEvaluation evaluation)
        {
            return _getSourceCollection((TSource)source, evaluation);
        }

        internal override IList GetTargetCollection(object target, DataEvaluation evaluation)
        {
            return _getTargetCollection((TTarget)target, evaluation);
        }

        #endregion
    }
}
