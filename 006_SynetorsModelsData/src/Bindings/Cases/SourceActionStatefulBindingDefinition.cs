using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Binds an event of the target to a data action of the source through a handler object
    /// that the target makes when bound and that unsubscribes it when unbound.
    /// </summary>
    internal class SourceActionStatefulBindingDefinition<TTarget> : DataBindingDefinition
    {
        #region Fields

        private readonly DataAction _action;
        private readonly Func<TTarget, IActionInvoker, ICustomEventHandler<TTarget>> _subscribeTarget;

        #endregion

        #region Constructors

        public SourceActionStatefulBindingDefinition(
            DataAction action,
            Func<TTarget, IActionInvoker, ICustomEventHandler<TTarget>> subscribeTarget)
        {
            _action = action;
            _subscribeTarget = subscribeTarget;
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
            var invoker = new DataActionInvoker(_action, (DataObject)binding.Relation.Source, null);
            var handler = _subscribeTarget(target, invoker);

            return new IEvaluationDependency[] { new UnsubscribeDependency(() => handler.Unsubscribe(target)) };
        }

        #endregion
    }
}
