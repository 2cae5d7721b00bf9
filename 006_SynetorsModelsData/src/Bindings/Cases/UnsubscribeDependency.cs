using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Dependency that undoes a subscription made by a binding when the binding drops its
    /// dependencies (on update or unbind). The undo runs once.
    /// </summary>
    internal class UnsubscribeDependency : IEvaluationDependency
    {
        private Action _unsubscribe;

        public UnsubscribeDependency(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void UnregisterDependencies(IEvaluationSource source1, IEvaluationSource source2)
        {
            Unbind();
        }

        public void Unbind()
        {
            var unsubscribe = _unsubscribe;
            _unsubscribe = null;

            if (unsubscribe != null)
                unsubscribe();
        }
    }
}
