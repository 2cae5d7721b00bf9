using System.Collections;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Common part of the definitions that keep the items of a target list in step with the
    /// items of a source collection.
    /// </summary>
    internal abstract class SourceItemsDefinition : DataBindingDefinition
    {
        #region Fields

        private readonly IDataConverter _converter;
        private readonly DataBindingDefinition[] _itemBindings;

        #endregion

        #region Constructors

        protected SourceItemsDefinition(IDataConverter converter, DataBindingDefinition[] itemBindings)
        {
            _converter = converter;
            _itemBindings = itemBindings;
        }

        #endregion

        #region Properties

        public override DataBindingMode Mode { get { return DataBindingMode.SourceItems; } }

        /// <summary>
        /// Converter of the items; null to look one up from the collection types.
        /// </summary>
        internal IDataConverter Converter { get { return _converter; } }

        /// <summary>
        /// Bindings from each source item to its target item, or null.
        /// </summary>
        internal DataBindingDefinition[] ItemBindings { get { return _itemBindings; } }

        #endregion

        #region Methods

        internal abstract IEnumerable GetSourceCollection(object source, DataEvaluation evaluation);

        internal abstract IList GetTargetCollection(object target, DataEvaluation evaluation);

        /// <summary>
        /// Returns the filter and order of the items for this evaluation, or null to keep all the
        /// items in source order.
        /// </summary>
        internal virtual SourceItemsArrangement GetArrangement(DataEvaluation evaluation)
        {
            return null;
        }

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            return new SourceItemsBinding(relation, this);
        }

        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            return ((SourceItemsBinding)binding).Refresh();
        }

        #endregion
    }

    /// <summary>
    /// Filter and sort order of the items of a sorted source items binding.
    /// </summary>
    internal abstract class SourceItemsArrangement
    {
        /// <summary>
        /// Returns whether the item goes into the target.
        /// </summary>
        public abstract bool Matches(object item, DataEvaluation evaluation);

        /// <summary>
        /// Compares two source items for the target order.
        /// </summary>
        public abstract int Compare(object item1, object item2);
    }
}
