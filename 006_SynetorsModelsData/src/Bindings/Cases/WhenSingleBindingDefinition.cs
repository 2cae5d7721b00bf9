namespace Synetors.Models.Data.Bindings.Cases
{
    using System;
    using Evaluation;

    /// <summary>
    /// Defines the source binding when the source object type is the provided one.
    /// </summary>
    internal class WhenSingleBindingDefinition : DataBindingDefinition
    {
        private readonly Func<object, bool> _condition;
        private readonly DataBindingDefinition _bindingDefinition;

        public WhenSingleBindingDefinition(Func<object, bool> condition, DataBindingDefinition bindingDefinition)
        {
            _condition = condition;
            _bindingDefinition = bindingDefinition;
        }

        /// <summary>
        /// Gets the type of the binding.
        /// </summary>
        public override DataBindingMode Mode { get { return DataBindingMode.When; } }

        public DataBinding CreateConditionalBinding(DataBindingRelation relation)
        {
            // Evaluated once when the binding is created; later changes to the source do not
            // re-check it.
            if (!_condition(relation.Source))
            {
                return null;
            }

            // Built against the same relation, so the inner binding shares source and target.
            return _bindingDefinition.CreateBinding(relation);
        }

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            return new WhenSingleBinding(relation, this);
        }

        /// <summary>
        /// Internal method to update the target from the source value.
        /// </summary>
        /// <param name="binding">Binding to update the target from.</param>
        /// <returns>Dependencies array.</returns>
        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            // Always a WhenSingleBinding, since CreateBinding of this definition creates it.
            var whenSingle = (WhenSingleBinding)binding;

            if (whenSingle.Binding != null)
            {
                // The inner binding keeps its own dependencies.
                whenSingle.Binding.UpdateTarget();
            }

            // Returns null so the wrapper keeps no dependencies of its own.
            return null;
        }
    }
}
