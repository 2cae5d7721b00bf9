/*
 * On update, calls the subscribe delegate with the binding's context, source and target. It then
 * returns one UnsubscribeDependency whose action passes those same three values to the unsubscribe
 * delegate. Because the dependency clears its action before running it, unsubscribe runs at most
 * once per subscription, however often the dependency is unregistered.
 */
using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Subscribes to the target when bound and unsubscribes when unbound.
    /// </summary>
    internal class TargetSubscribeBindingDefinition<TSource, TTarget> : DataBindingDefinition
    {
        #region Fields

        private readonly Action<DataBindingContext, TSource, TTarget> _subscribe;
        private readonly Action<DataBindingContext, TSource, TTarget> _unsubscribe;

        #endregion

        #region Constructors

        public TargetSubscribeBindingDefinition(
            Action<DataBindingContext, TSource, TTarget> subscribe,
            Action<DataBindingContext, TSource, TTarget> unsubscribe)
        {
            _subscribe = subscribe;
            _unsubscribe = unsubscribe;
        }

        #endregion

        #region Properties

        public override DataBindingMode Mode { get { return DataBindingMode.TargetSubscribe; } }

        #endregion

        #region Methods

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            return new DataBinding(relation, this);
        }

        /// <summary>
        /// No DataEvaluation is begun, so nothing the subscribe delegate reads is tracked as a
        /// dependency.
        /// </summary>
        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            // Held in locals so that the closure below unsubscribes exactly the context, source
            // and target that were subscribed.
            var context = binding.Context;
            var source = (TSource)binding.Relation.Source;
            var target = (TTarget)binding.Relation.Target;

            _subscribe(context, source, target);

            // The unsubscription is the only dependency, so it runs when the binding is unbound.
            return new IEvaluationDependency[]
            {
                new UnsubscribeDependency(() =>
                {
                    // The null check runs only when the dependency is undone. A null unsubscribe
                    // makes undoing it do nothing.
                    if (_unsubscribe != null)
                        _unsubscribe(context, source, target);
                })
            };
        }

        #endregion
    }
}
