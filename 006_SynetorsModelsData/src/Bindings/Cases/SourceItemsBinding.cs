using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Live binding of a source items definition. It fills the target list from the source
    /// collection, then follows the changes of the collection item by item. Each target item
    /// keeps the item bindings made for it until it leaves the list.
    /// </summary>
    internal class SourceItemsBinding : DataBinding
    {
        #region Fields

        private static readonly object[] _NoItems = new object[0];

        private readonly SourceItemsDefinition _definition;
        /// <summary>
        /// The items put in the target list, in target order.
        /// </summary>
        private readonly List<ItemEntry> _entries = new List<ItemEntry>();
        /// <summary>
        /// Dependencies registered while following collection changes, dropped with the others.
        /// </summary>
        private readonly List<IEvaluationDependency> _changeDependencies = new List<IEvaluationDependency>();

        private IList _target;
        private IDataConverter _converter;
        private SourceItemsArrangement _arrangement;

        #endregion

        #region Constructors

        public SourceItemsBinding(DataBindingRelation relation, SourceItemsDefinition definition)
            : base(relation, definition)
        {
            _definition = definition;
        }

        #endregion

        #region Methods

        public override void Unbind()
        {
            base.Unbind();
            UnbindItems();
            _entries.Clear();
            _target = null;
        }

        internal override void UnregisterDependencies()
        {
            base.UnregisterDependencies();

            for (int i = 0; i < _changeDependencies.Count; i++)
                _changeDependencies[i].UnregisterDependencies(this, null);

            _changeDependencies.Clear();
        }

        /// <summary>
        /// Fills the target list again from the source collection.
        /// </summary>
        /// <returns>The dependencies of the evaluation.</returns>
        internal IEvaluationDependency[] Refresh()
        {
            var evaluation = BindingEvaluation.BeginEvaluation(this);
            IEnumerable source = null;
            IList target = null;

            try
            {
                source = _definition.GetSourceCollection(Relation.Source, evaluation);
                target = _definition.GetTargetCollection(Relation.Target, evaluation);
            }
            catch (NullReferenceException)
            {
                evaluation.MarkInvalid();
            }

            // The items made for the previous collections leave the target.
            UnbindItems();
            _entries.Clear();

            if (_target != null)
                _target.Clear();

            var previousTarget = _target;
            _target = evaluation.IsValid ? target : null;
            _arrangement = null;

            if (_target != null)
            {
                if (_target != previousTarget)
                    _target.Clear();

                if (source != null)
                {
                    _converter = _definition.Converter ?? DataConverterCatalog.GetItemConverter(source, _target);
                    _arrangement = _definition.GetArrangement(evaluation);

                    var items = new List<object>();

                    foreach (var item in source)
                    {
                        if (_arrangement == null || _arrangement.Matches(item, evaluation))
                            items.Add(item);
                    }

                    if (_arrangement != null)
                        StableSort(items, _arrangement);

                    for (int i = 0; i < items.Count; i++)
                        InsertEntry(i, items[i], evaluation);

                    // The collection observer is a dependency: it stops following the collection
                    // when the binding is updated or unbound.
                    var observer = SourceCollectionObserver.Create(this, source);

                    if (observer != null)
                        evaluation.RegisterDependency(observer);
                }
            }

            return BindingEvaluation.EndEvaluation(evaluation);
        }

        /// <summary>
        /// Applies a change of the source collection to the target list.
        /// </summary>
        /// <param name="action">Kind of change.</param>
        /// <param name="oldItems">Items removed or replaced.</param>
        /// <param name="oldIndex">Source index of the first item removed, or -1 if unknown.</param>
        /// <param name="newItems">Items added or put in place.</param>
        /// <param name="newIndex">Source index of the first item added, or -1 if unknown.</param>
        internal void ApplySourceChange(DataCollectionChangedAction action, object[] oldItems, int oldIndex, object[] newItems, int newIndex)
        {
            if (_target == null)
                return;

            if (_arrangement == null && ((action != DataCollectionChangedAction.Add && action != DataCollectionChangedAction.Clear && oldIndex < 0) || (action != DataCollectionChangedAction.Remove && action != DataCollectionChangedAction.Clear && newIndex < 0)))
            {
                // Without positions the unsorted target cannot follow the change item by item.
                UpdateTarget();
                return;
            }

            var evaluation = BindingEvaluation.BeginEvaluation(this);

            try
            {
                if (action == DataCollectionChangedAction.Clear)
                {
                    RemoveEntries(0, _entries.Count);
                }
                else if (_arrangement == null)
                {
                    // The target is in source order: the source positions are target positions.
                    if (action != DataCollectionChangedAction.Add)
                        RemoveEntries(oldIndex, oldItems.Length);

                    if (action != DataCollectionChangedAction.Remove)
                    {
                        for (int i = 0; i < newItems.Length; i++)
                            InsertEntry(newIndex + i, newItems[i], evaluation);
                    }
                }
                else
                {
                    if (action != DataCollectionChangedAction.Add)
                    {
                        foreach (var item in oldItems)
                        {
                            int index = IndexOfSourceItem(item);

                            if (index >= 0)
                                RemoveEntries(index, 1);
                        }
                    }

                    if (action != DataCollectionChangedAction.Remove)
                    {
                        foreach (var item in newItems)
                        {
                            if (_arrangement.Matches(item, evaluation))
                                InsertEntry(SortedIndexOf(item), item, evaluation);
                        }
                    }
                }
            }
            finally
            {
                var dependencies = BindingEvaluation.EndEvaluation(evaluation);

                // Kept so that they are dropped with the other dependencies of the binding.
                _changeDependencies.AddRange(dependencies);
                DataEvaluation.ReleaseDependencyArray(dependencies);
            }
        }

        private static void StableSort(List<object> items, SourceItemsArrangement arrangement)
        {
            var order = new KeyValuePair<int, object>[items.Count];

            for (int i = 0; i < order.Length; i++)
                order[i] = new KeyValuePair<int, object>(i, items[i]);

            // Equal items keep their source order.
            Array.Sort(order, (x, y) =>
            {
                int result = arrangement.Compare(x.Value, y.Value);
                return result != 0 ? result : x.Key.CompareTo(y.Key);
            });

            for (int i = 0; i < order.Length; i++)
                items[i] = order[i].Value;
        }

        /// <summary>
        /// Converts the source item, puts it at the index of the target and binds it with the item
        /// bindings.
        /// </summary>
        private void InsertEntry(int index, object sourceItem, DataEvaluation evaluation)
        {
            var itemBindings = _definition.ItemBindings;

            // What the conversion and the item bindings bind is kept for this item.
            evaluation.SetItem(index);

            var targetItem = _converter != null ? _converter.Convert(sourceItem, evaluation) : sourceItem;

            _target.Insert(index, targetItem);

            if (itemBindings != null && sourceItem != null && targetItem != null)
            {
                bool created = _converter != null && !ReferenceEquals(sourceItem, targetItem);

                if (created)
                    evaluation.NotifyBindingGroupCreatedObject(sourceItem, targetItem);

                evaluation.Bind(sourceItem, targetItem, itemBindings);

                if (created)
                    evaluation.NotifyBindingGroupAppliedObject(sourceItem, targetItem);
            }

            _entries.Insert(index, new ItemEntry(sourceItem, evaluation.GetItemBindings()));
            evaluation.ResetItem();

            if (_converter != null)
                _converter.NotifyConvertBindingApplied(sourceItem, targetItem, evaluation);
        }

        private void RemoveEntries(int index, int count)
        {
            for (int i = index + count - 1; i >= index; i--)
            {
                _entries[i].Unbind();
                _entries.RemoveAt(i);
                _target.RemoveAt(i);
            }
        }

        private int IndexOfSourceItem(object item)
        {
            for (int i = 0; i < _entries.Count; i++)
            {
                if (Equals(_entries[i].SourceItem, item))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Index after the last item that does not rank after the given one.
        /// </summary>
        private int SortedIndexOf(object item)
        {
            int index = _entries.Count;

            while (index > 0 && _arrangement.Compare(_entries[index - 1].SourceItem, item) > 0)
                index--;

            return index;
        }

        private void UnbindItems()
        {
            for (int i = 0; i < _entries.Count; i++)
                _entries[i].Unbind();
        }

        #endregion

        #region Private classes

        private struct ItemEntry
        {
            public readonly object SourceItem;
            private readonly IDataUnbindable[] _bindings;

            public ItemEntry(object sourceItem, IDataUnbindable[] bindings)
            {
                SourceItem = sourceItem;
                _bindings = bindings;
            }

            public void Unbind()
            {
                if (_bindings != null)
                {
                    for (int i = 0; i < _bindings.Length; i++)
                        _bindings[i].Unbind();
                }
            }
        }

        /// <summary>
        /// Follows the changes of the source collection: data collections through their
        /// collection dependencies, other collections through INotifyCollectionChanged.
        /// </summary>
        private class SourceCollectionObserver : IEvaluationDependency
        {
            private readonly SourceItemsBinding _binding;
            private readonly object _collection;
            private DataCollectionDependencyHandler _handler;

            private SourceCollectionObserver(SourceItemsBinding binding, object collection)
            {
                _binding = binding;
                _collection = collection;
            }

            /// <summary>
            /// Starts following the collection; null when it tells no changes.
            /// </summary>
            public static SourceCollectionObserver Create(SourceItemsBinding binding, IEnumerable collection)
            {
                var observer = new SourceCollectionObserver(binding, collection);
                var dependency = collection as INotifyDataCollectionDependency;
                var dataObject = collection as DataObject;

                if (dependency != null)
                {
                    observer._handler = observer.OnDataCollectionChanged;
                    dependency.RegisterCollectionChanged(observer._handler);
                }
                else if (dataObject != null && collection is IDataCollection)
                {
                    observer._handler = observer.OnDataCollectionChanged;
                    dataObject.RegisterCollectionDependency(observer._handler);
                }
                else if (collection is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)collection).CollectionChanged += observer.OnCollectionChanged;
                }
                else
                {
                    return null;
                }

                return observer;
            }

            public void UnregisterDependencies(IEvaluationSource source1, IEvaluationSource source2)
            {
                Unbind();
            }

            public void Unbind()
            {
                if (_handler != null)
                {
                    var dependency = _collection as INotifyDataCollectionDependency;

                    if (dependency != null)
                        dependency.UnregisterCollectionChanged(_handler);
                    else
                        ((DataObject)_collection).UnregisterCollectionDependency(_handler);

                    _handler = null;
                }
                else
                {
                    var notify = _collection as INotifyCollectionChanged;

                    if (notify != null)
                        notify.CollectionChanged -= OnCollectionChanged;
                }
            }

            private void OnDataCollectionChanged(IDataCollection collection, DataCollectionChangedAction action, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, bool newItemArray)
            {
                // A single item may be null, so the action tells which sides carry items.
                _binding.ApplySourceChange(
                    action,
                    action != DataCollectionChangedAction.Add ? ToArray(oldItem, oldItemArray) : _NoItems,
                    oldStartingIndex,
                    action == DataCollectionChangedAction.Add || action == DataCollectionChangedAction.Replace ? ToArray(newItem, newItemArray) : _NoItems,
                    newStartingIndex);
            }

            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        _binding.ApplySourceChange(DataCollectionChangedAction.Add, _NoItems, -1, ToArray(e.NewItems), e.NewStartingIndex);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        _binding.ApplySourceChange(DataCollectionChangedAction.Remove, ToArray(e.OldItems), e.OldStartingIndex, _NoItems, -1);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                        _binding.ApplySourceChange(DataCollectionChangedAction.Replace, ToArray(e.OldItems), e.OldStartingIndex, ToArray(e.NewItems), e.NewStartingIndex);
                        break;
                    default:
                        // Reset: the collection changed too much to tell.
                        _binding.UpdateTarget();
                        break;
                }
            }

            private static object[] ToArray(object item, bool isArray)
            {
                return isArray ? (object[])item : new object[] { item };
            }

            private static object[] ToArray(IList items)
            {
                if (items == null)
                    return _NoItems;

                var array = new object[items.Count];
                items.CopyTo(array, 0);
                return array;
            }
        }

        #endregion
    }
}
