namespace Synetors.Models.Data.Bindings
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Synetors.Models.Data.Bindings.Cases;
    using Synetors.Models.Data.Bindings.Evaluation;

    /// <summary>
    /// Represents the general definition for a binding action.
    /// </summary>
    public abstract class DataBindingDefinition
    {
        /// <summary>
        /// Gets the type of the binding.
        /// </summary>
        public abstract DataBindingMode Mode { get; }

        /// <summary>
        /// Creates a binding object with the provided arguments.
        /// </summary>
        /// <param name="relation">Binding relation to associate with the created binding.</param>
        /// <returns>The binding created for the given arguments.</returns>
        internal abstract DataBinding CreateBinding(DataBindingRelation relation);

        /// <summary>
        /// Defines the one time binding definitino (only updates the source once when the data binding activated).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceValue">Source value type.</typeparam>
        /// <typeparam name="TTargetValue">Target value type.</typeparam>
        /// <param name="getSourceValue">Method to return the source value from the source object.</param>
        /// <param name="setTargetValue">Method to store the source value in the target object.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="valueBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>One time binding definition.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "OneTime", Justification = "It is defined in the same way that BindingMode enum in Silverlight.")]
        public static DataBindingDefinition OneTime<TSource, TTarget, TSourceValue, TTargetValue>(
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
        {
            // Falls back to the converter registered for the value type pair.
            if (converter == null)
            {
                converter = DataConverterCatalog.GetConverter<TSourceValue, TTargetValue>();
            }

            // The simple definition is chosen only when no converter, no value bindings and
            // identical value types apply. The cast through object is then valid because
            // TTargetValue equals TSourceValue.
            if (converter == null && valueBindings == null && typeof(TSourceValue) == typeof(TTargetValue))
            {
                return new OneTimeSimpleBindingDefinition<TSource, TTarget, TSourceValue>(
                    getSourceValue,
                    (Action<TTarget, DataEvaluation, TSourceValue>)(object)setTargetValue);
            }
            else
            {
                return new OneTimeBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue>(
                    getSourceValue,
                    setTargetValue,
                    converter,
                    valueBindings);
            }
        }

        /// <summary>
        /// Defines the one time binding definitino (only updates the source once when the data binding activated).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceValue">Source value type.</typeparam>
        /// <typeparam name="TTargetValue">Target value type.</typeparam>
        /// <param name="sourceDefault">Source type instance (by default the source object will be of the given type).</param>
        /// <param name="targetDefault">Source type instance (by default the source object will be of the given type).</param>
        /// <param name="getSourceValue">Method to return the source value from the source object.</param>
        /// <param name="getTargetValue">Method to get the target value from the target object.</param>
        /// <param name="setTargetValue">Method to store the source value in the target object.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="valueBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>One time binding definition.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "OneTime", Justification = "It is defined in the same way that BindingMode enum in Silverlight.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sourceDefault", Justification = "It is defined to be able to infer the value types with its ussage without specifing all the generic types.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "targetDefault", Justification = "It is defined to be able to infer the value types with its ussage without specifing all the generic types.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "getTargetValue", Justification = "It is defined to be able to infer the value types with its ussage without specifing all the generic types.")]
        public static DataBindingDefinition OneTime<TSource, TTarget, TSourceValue, TTargetValue>(
            TSource sourceDefault,
            TTarget targetDefault,
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Func<TTarget, TTargetValue> getTargetValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
        {
            // The default instances and getTargetValue only let the compiler infer the type
            // arguments; they are not passed on.
            return OneTime(getSourceValue, setTargetValue, converter, valueBindings);
        }

        /// <summary>
        /// Defines the binding from source to target object (updated when the source value changes).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceValue">Source value type.</typeparam>
        /// <typeparam name="TTargetValue">Target value type.</typeparam>
        /// <param name="getSourceValue">Method to return the source value from the source object.</param>
        /// <param name="setTargetValue">Method to store the source value in the target object.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="valueBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        public static DataBindingDefinition SourceToTarget<TSource, TTarget, TSourceValue, TTargetValue>(
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
        {
            // Same selection as OneTime: look up a catalog converter, then use the simple
            // definition only with equal types, no converter and no value bindings.
            if (converter == null)
            {
                converter = DataConverterCatalog.GetConverter<TSourceValue, TTargetValue>();
            }

            if (converter == null && valueBindings == null && typeof(TSourceValue) == typeof(TTargetValue))
            {
                return new SourceToTargetSimpleBindingDefinition<TSource, TTarget, TSourceValue>(
                    getSourceValue,
                    (Action<TTarget, DataEvaluation, TSourceValue>)(object)setTargetValue);
            }
            else
            {
                return new SourceToTargetBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue>(
                    getSourceValue,
                    setTargetValue,
                    converter,
                    valueBindings);
            }
        }

        /// <summary>
        /// Defines the binding from source to target object (updated when the source value changes).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceValue">Source value type.</typeparam>
        /// <typeparam name="TTargetValue">Target value type.</typeparam>
        /// <param name="sourceDefault">Source type instance (by default the source object will be of the given type).</param>
        /// <param name="targetDefault">Source type instance (by default the source object will be of the given type).</param>
        /// <param name="getSourceValue">Method to return the source value from the source object.</param>
        /// <param name="getTargetValue">Method to get the target value from the target object.</param>
        /// <param name="setTargetValue">Method to store the source value in the target object.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="valueBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "getTargetValue", Justification = "It is defined to be able to infer the value types with its ussage without specifing all the generic types.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sourceDefault", Justification = "It is defined to be able to infer the value types with its ussage without specifing all the generic types.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "targetDefault", Justification = "It is defined to be able to infer the value types with its ussage without specifing all the generic types.")]
        public static DataBindingDefinition SourceToTarget<TSource, TTarget, TSourceValue, TTargetValue>(
            TSource sourceDefault,
            TTarget targetDefault,
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Func<TTarget, TTargetValue> getTargetValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
        {
            // Only the getters, setter, converter and value bindings reach the definition; the
            // rest serve type inference.
            return SourceToTarget(getSourceValue, setTargetValue, converter, valueBindings);
        }

        /// <summary>
        /// Defines the binding from source to target items (both objects are lists and they are one time added).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <param name="getSourceCollection">Method to return the source collection from the source object.</param>
        /// <param name="getTargetCollection">Method to return the target collection from the target object.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="itemBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        public static DataBindingDefinition SourceItems<TSource, TTarget>(
            Func<TSource, DataEvaluation, System.Collections.IEnumerable> getSourceCollection,
            Func<TTarget, DataEvaluation, System.Collections.IList> getTargetCollection,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
        {
            // Unsorted and unfiltered item mirroring; items pass through the converter when one is
            // given.
            return new SourceItemsBindingDefinition<TSource, TTarget>(getSourceCollection, getTargetCollection, converter, itemBindings);
        }

        /// <summary>
        /// Defines the binding from source to target items (both objects are lists and they are one time added).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceItem">Source item type.</typeparam>
        /// <param name="getSourceCollection">Method to return the source collection from the source object.</param>
        /// <param name="getTargetCollection">Method to return the target collection from the target object.</param>
        /// <param name="sortComparison">Comparison to get the order when two items are to be sorted.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="itemBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        public static DataBindingDefinition SourceItems<TSource, TTarget, TSourceItem>(
            Func<TSource, DataEvaluation, System.Collections.IEnumerable> getSourceCollection,
            Func<TTarget, DataEvaluation, System.Collections.IList> getTargetCollection,
            Func<TSourceItem, TSourceItem, int> sortComparison,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
        {
            // Forwards with no filter, so every item is kept and only sorted.
            return SourceItems(getSourceCollection, getTargetCollection, sortComparison, null, converter, itemBindings);
        }

        /// <summary>
        /// Defines the binding from source to target items (both objects are lists and they are one time added).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceItem">Source item type.</typeparam>
        /// <param name="getSourceCollection">Method to return the source collection from the source object.</param>
        /// <param name="getTargetCollection">Method to return the target collection from the target object.</param>
        /// <param name="getSortComparison">Method to get the sortComparison function used to compare two items.</param>
        /// <param name="getMatchFilter">Method to get the filter function used to check if an item matches the filter.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="itemBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        public static DataBindingDefinition SourceItems<TSource, TTarget, TSourceItem>(
            Func<TSource, DataEvaluation, System.Collections.Generic.IEnumerable<TSourceItem>> getSourceCollection,
            Func<TTarget, DataEvaluation, System.Collections.IList> getTargetCollection,
            Func<DataEvaluation, Func<TSourceItem, TSourceItem, int>> getSortComparison,
            Func<DataEvaluation, Func<TSourceItem, DataEvaluation, bool>> getMatchFilter,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
        {
            // Takes the sort and filter from factories that receive the evaluation, so they can be
            // chosen per evaluation.
            return new SourceItemsSortedBindingDefinition<TSource, TTarget, TSourceItem>(getSourceCollection, getTargetCollection, getSortComparison, getMatchFilter, converter, itemBindings);
        }

        /// <summary>
        /// Defines the binding from source to target items (both objects are lists and they are one time added).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceItem">Source item type.</typeparam>
        /// <param name="getSourceCollection">Method to return the source collection from the source object.</param>
        /// <param name="getTargetCollection">Method to return the target collection from the target object.</param>
        /// <param name="getSortComparison">Method to get the sortComparison function used to compare two items.</param>
        /// <param name="getMatchFilter">Method to get the filter function used to check if an item matches the filter.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="itemBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        public static DataBindingDefinition SourceItems<TSource, TTarget, TSourceItem>(
            Func<TSource, DataEvaluation, System.Collections.IEnumerable> getSourceCollection,
            Func<TTarget, DataEvaluation, System.Collections.IList> getTargetCollection,
            Func<DataEvaluation, Func<TSourceItem, TSourceItem, int>> getSortComparison,
            Func<DataEvaluation, Func<TSourceItem, DataEvaluation, bool>> getMatchFilter,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
        {
            // Same as the overload above but accepts a non-generic source collection.
            return new SourceItemsSortedBindingDefinition<TSource, TTarget, TSourceItem>(getSourceCollection, getTargetCollection, getSortComparison, getMatchFilter, converter, itemBindings);
        }

        /// <summary>
        /// Defines the binding from source to target items (both objects are lists and they are one time added).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceItem">Source item type.</typeparam>
        /// <param name="getSourceCollection">Method to return the source collection from the source object.</param>
        /// <param name="getTargetCollection">Method to return the target collection from the target object.</param>
        /// <param name="sortComparison">Function used to compare two items in order to be sorted.</param>
        /// <param name="matchFilter">Function to evaluate if the item matches the filter.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="itemBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        public static DataBindingDefinition SourceItems<TSource, TTarget, TSourceItem>(
            Func<TSource, DataEvaluation, System.Collections.IEnumerable> getSourceCollection,
            Func<TTarget, DataEvaluation, System.Collections.IList> getTargetCollection,
            Func<TSourceItem, TSourceItem, int> sortComparison,
            Func<TSourceItem, DataEvaluation, bool> matchFilter,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
        {
            // The sort and filter stay fixed for the life of the definition; a null filter is
            // passed as is.
            return new SourceItemsSortedBindingDefinition<TSource, TTarget, TSourceItem>(getSourceCollection, getTargetCollection, sortComparison, matchFilter, converter, itemBindings);
        }

        /// <summary>
        /// Defines the binding from source to target items (both objects are lists and they are one time added).
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceItem">Source item type.</typeparam>
        /// <param name="sourceDefault">Source type instance (by default the source object will be of the given type).</param>
        /// <param name="targetDefault">Source type instance (by default the source object will be of the given type).</param>
        /// <param name="getSourceCollection">Method to return the source collection from the source object.</param>
        /// <param name="getTargetCollection">Method to return the target collection from the target object.</param>
        /// <param name="sortComparison">Comparison to get the order when two items are to be sorted.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="itemBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sourceDefault", Justification = "It is defined to be able to infer the item type with its ussage without specifing all the generic types.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "targetDefault", Justification = "It is defined to be able to infer the item type with its ussage without specifing all the generic types.")]
        public static DataBindingDefinition SourceItems<TSource, TTarget, TSourceItem>(
            TSource sourceDefault,
            TTarget targetDefault,
            Func<TSource, DataEvaluation, IEnumerable<TSourceItem>> getSourceCollection,
            Func<TTarget, DataEvaluation, System.Collections.IList> getTargetCollection,
            Func<TSourceItem, TSourceItem, int> sortComparison,
            IDataConverter converter,
            DataBindingDefinition[] itemBindings)
        {
            // The default instances only serve type inference; there is no filter.
            return new SourceItemsSortedBindingDefinition<TSource, TTarget, TSourceItem>(getSourceCollection, getTargetCollection, sortComparison, null, converter, itemBindings);
        }

        /// <summary>
        /// Defines the source to target twoway binding.
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceValue">Source value type.</typeparam>
        /// <typeparam name="TTargetValue">Target value type.</typeparam>
        /// <param name="getSourceValue">Method to return the source value from the source object.</param>
        /// <param name="getTargetValue">Method to get the target value from the target object.</param>
        /// <param name="setSourceValue">Method to store the target value in the source object.</param>
        /// <param name="setTargetValue">Method to store the source value in the target object.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="valueBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        public static DataBindingDefinition TwoWay<TSource, TTarget, TSourceValue, TTargetValue>(
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Func<TTarget, DataEvaluation, TTargetValue> getTargetValue,
            Action<TSource, DataEvaluation, TSourceValue> setSourceValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
        {
            // Unlike OneTime and SourceToTarget there is no simple variant; the two-way definition
            // is always built, even without a converter.
            if (converter == null)
            {
                converter = DataConverterCatalog.GetConverter<TSourceValue, TTargetValue>();
            }

            return new TwoWayBindingDefinition<TSource, TTarget, TSourceValue, TTargetValue>(getSourceValue, getTargetValue, setSourceValue, setTargetValue, converter, valueBindings);
        }

        /// <summary>
        /// Defines the source to target twoway binding.
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <typeparam name="TSourceValue">Source value type.</typeparam>
        /// <typeparam name="TTargetValue">Target value type.</typeparam>
        /// <param name="sourceDefault">Source type instance (by default the source object will be of the given type).</param>
        /// <param name="targetDefault">Source type instance (by default the source object will be of the given type).</param>
        /// <param name="getSourceValue">Method to return the source value from the source object.</param>
        /// <param name="getTargetValue">Method to get the target value from the target object.</param>
        /// <param name="setSourceValue">Method to store the target value in the source object.</param>
        /// <param name="setTargetValue">Method to store the source value in the target object.</param>
        /// <param name="converter">Converter to use in the conversion between the source value type and the target one.</param>
        /// <param name="valueBindings">Value bindings to attach to the synchronization.</param>
        /// <returns>Source to target binding definition.</returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "targetDefault", Justification = "It is defined to be able to infer the value types with its ussage without specifing all the generic types.")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sourceDefault", Justification = "It is defined to be able to infer the value types with its ussage without specifing all the generic types.")]
        public static DataBindingDefinition TwoWay<TSource, TTarget, TSourceValue, TTargetValue>(
            TSource sourceDefault,
            TTarget targetDefault,
            Func<TSource, DataEvaluation, TSourceValue> getSourceValue,
            Func<TTarget, DataEvaluation, TTargetValue> getTargetValue,
            Action<TSource, DataEvaluation, TSourceValue> setSourceValue,
            Action<TTarget, DataEvaluation, TTargetValue> setTargetValue,
            IDataConverter converter,
            DataBindingDefinition[] valueBindings)
        {
            // The default instances only serve type inference.
            return TwoWay(getSourceValue, getTargetValue, setSourceValue, setTargetValue, converter, valueBindings);
        }

        /// <summary>
        /// Creates a definition which will subscribe to the target and synchronize an event over it.
        /// </summary>
        /// <typeparam name="TSource">Source object type.</typeparam>
        /// <typeparam name="TTarget">Target object type.</typeparam>
        /// <param name="subscribe">Action to perform the subscription to an event on the target object (by default this methods will be called when the source changes).</param>
        /// <param name="unsubscribe">Action to perform the unsubscription to an event on the target object (by default this method will be called when the binding is unbound).</param>
        /// <returns>Target subscribe binding definition.</returns>
        public static DataBindingDefinition TargetSubscribe<TSource, TTarget>(
            Action<DataBindingContext, TSource, TTarget> subscribe,
            Action<DataBindingContext, TSource, TTarget> unsubscribe)
        {
            return new TargetSubscribeBindingDefinition<TSource, TTarget>(subscribe, unsubscribe);
        }

        /// <summary>
        /// Creates a source stateless action binding definition (typically on command binding).
        /// </summary>
        /// <param name="action">Action to be bound to the target event.</param>
        /// <typeparam name="TTarget">Taret type.</typeparam>
        /// <param name="subscribeTarget">Method to identify the event to which subscribe the target (by default the action will be called).</param>
        /// <param name="unsubscribeTarget">Method to identify the event to which unsubscribe the target (by default the binding will be unbound).</param>
        /// <returns>Source action binding definition.</returns>
        public static DataBindingDefinition SourceAction<TTarget>(
            DataAction action,
            Action<TTarget, IActionInvoker> subscribeTarget,
            Action<TTarget, IActionInvoker> unsubscribeTarget)
        {
            // EventArgs is used as the event argument type, and with no argument function the
            // action gets no arguments from the event.
            return new SourceActionBindingDefinition<TTarget, EventArgs>(action, subscribeTarget, unsubscribeTarget, null);
        }

        /// <summary>
        /// Creates a source stateless action binding definition (typically on command binding).
        /// </summary>
        /// <param name="action">Action to be bound to the target event.</param>
        /// <typeparam name="TTarget">Taret type.</typeparam>
        /// <typeparam name="TEventArgs">Type of event arguments.</typeparam>
        /// <param name="subscribeTarget">Method to identify the event to which subscribe the target (by default the action will be called).</param>
        /// <param name="unsubscribeTarget">Method to identify the event to which unsubscribe the target (by default the binding will be unbound).</param>
        /// <param name="getArgumentsFromEventArgs">Function to get the action arguments out of the event args.</param>
        /// <returns>Source action binding definition.</returns>
        public static DataBindingDefinition SourceAction<TTarget, TEventArgs>(
            DataAction action,
            Action<TTarget, IActionInvoker> subscribeTarget,
            Action<TTarget, IActionInvoker> unsubscribeTarget,
            Func<TEventArgs, object[]> getArgumentsFromEventArgs)
        {
            return new SourceActionBindingDefinition<TTarget, TEventArgs>(action, subscribeTarget, unsubscribeTarget, getArgumentsFromEventArgs);
        }

        /// <summary>
        /// Creates a source action binding definition with custom state.
        /// </summary>
        /// <param name="action">Action to be bound to the target event.</param>
        /// <typeparam name="TTarget">Target type.</typeparam>
        /// <param name="subscribeTarget">Method to identify the event to which subscribe the target (by default the action will be called).</param>
        /// <returns>Source action binding definition.</returns>
        public static DataBindingDefinition SourceAction<TTarget>(
            DataAction action,
            Func<TTarget, IActionInvoker, ICustomEventHandler<TTarget>> subscribeTarget)
        {
            return new SourceActionStatefulBindingDefinition<TTarget>(action, subscribeTarget);
        }

        /// <summary>
        /// Defines the conditional binding.
        /// </summary>
        /// <typeparam name="TSourceType">Source type</typeparam>
        /// <param name="bindingDefinitions">Binding definitions to use if the source object type matches the given type.</param>
        /// <returns>New conditional binding.</returns>
        public static DataBindingDefinition When<TSourceType>(DataBindingDefinition[] bindingDefinitions)
        {
            // Tests the DataType's InstanceType, not the runtime type of an object.
            return new WhenBindingDefinition(t => typeof(TSourceType).IsAssignableFrom(t.InstanceType), bindingDefinitions);
        }

        /// <summary>
        /// Defines the conditional binding.
        /// </summary>
        /// <param name="condition">Binding condition.</param>
        /// <param name="bindingDefinitions">Binding definitions to use if the source object type matches the given type.</param>
        /// <returns>New conditional binding.</returns>
        public static DataBindingDefinition When(Func<DataType, bool> condition, DataBindingDefinition[] bindingDefinitions)
        {
            return new WhenBindingDefinition(condition, bindingDefinitions);
        }

        /// <summary>
        /// Defines the when binding.
        /// </summary>
        /// <typeparam name="TSourceType">Source object type.</typeparam>
        /// <param name="bindingDefinition">Binding definition to use if the source object is of the given type.</param>
        /// <returns>New source inside when binding.</returns>
        public static DataBindingDefinition When<TSourceType>(DataBindingDefinition bindingDefinition)
        {
            // Tests the runtime type of the source object itself; a null source would throw in
            // GetType.
            return new WhenSingleBindingDefinition(o => typeof(TSourceType).IsAssignableFrom(o.GetType()), bindingDefinition);
        }

        /// <summary>
        /// Defines the when binding.
        /// </summary>
        /// <param name="condition">Condition to check in order to apply the binding definition.</param>
        /// <param name="bindingDefinition">Binding definition to use if the source object is of the given type.</param>
        /// <returns>New source inside when binding.</returns>
        public static DataBindingDefinition When(Func<object, bool> condition, DataBindingDefinition bindingDefinition)
        {
            return new WhenSingleBindingDefinition(condition, bindingDefinition);
        }

        /// <summary>
        /// Internal method to update the source from the target value.
        /// </summary>
        /// <param name="binding">Data binding asccoiated with the definition.</param>
        /// <returns>Array with data dependencies.</returns>
        internal virtual IEvaluationDependency[] UpdateSource(DataBinding binding)
        {
            // Only definitions that can write back to the source override this.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Internal method to update the target from the source value.
        /// </summary>
        /// <param name="binding">Data binding asccoiated with the definition.</param>
        /// <returns>Array with data dependencies.</returns>
        internal virtual IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            // Definitions that never update the target keep this default and throw.
            throw new NotSupportedException();
        }
    }
}
