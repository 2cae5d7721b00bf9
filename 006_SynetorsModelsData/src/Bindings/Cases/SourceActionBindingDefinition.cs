/*
 * Binds an event of the target to a data action on the source object. Creating a binding only
 * wraps the relation; each target update builds a new invoker for the source, hands it to the
 * subscribe delegate, and returns a single dependency whose callback passes that same target and
 * invoker to the unsubscribe delegate.
 */
using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Binds an event of the target to a data action of the source: the target is given an
    /// invoker when bound and takes it back when unbound.
    /// </summary>
    internal class SourceActionBindingDefinition<TTarget, TEventArgs> : DataBindingDefinition
    {
        #region Fields

        private readonly DataAction _action;
        private readonly Action<TTarget, IActionInvoker> _subscribeTarget;
        private readonly Action<TTarget, IActionInvoker> _unsubscribeTarget;
        /// <summary>
        /// Null makes the invoker call the action with an empty argument array.
        /// </summary>
        private readonly Func<TEventArgs, object[]> _getArgumentsFromEventArgs;

        #endregion

        #region Constructors

        public SourceActionBindingDefinition(
            DataAction action,
            Action<TTarget, IActionInvoker> subscribeTarget,
            Action<TTarget, IActionInvoker> unsubscribeTarget,
            Func<TEventArgs, object[]> getArgumentsFromEventArgs)
        {
            _action = action;
            _subscribeTarget = subscribeTarget;
            _unsubscribeTarget = unsubscribeTarget;
            _getArgumentsFromEventArgs = getArgumentsFromEventArgs;
        }

        #endregion

        #region Properties

        public override DataBindingMode Mode { get { return DataBindingMode.SourceEvent; } }

        #endregion

        #region Methods

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            return new DataBinding(relation, this);
        }

        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            var target = (TTarget)binding.Relation.Target;
            // The wrapper casts the untyped event arguments to TEventArgs when raised, so
            // arguments of another type throw InvalidCastException then.
            var invoker = new DataActionInvoker(
                _action,
                (DataObject)binding.Relation.Source,
                _getArgumentsFromEventArgs != null ? (Func<object, object[]>)(args => _getArgumentsFromEventArgs((TEventArgs)args)) : null);

            _subscribeTarget(target, invoker);

            // Captures this target and invoker, so unsubscribing removes exactly the invoker given
            // to subscribe.
            return new IEvaluationDependency[] { new UnsubscribeDependency(() => _unsubscribeTarget(target, invoker)) };
        }

        #endregion
    }
}
