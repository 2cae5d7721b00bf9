using System;
using Synetors.Models.Data.Bindings.Evaluation;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Applies a group of binding definitions when the data type of the source object meets
    /// the condition.
    /// </summary>
    internal class WhenBindingDefinition : DataBindingDefinition
    {
        #region Fields

        private readonly Func<DataType, bool> _condition;
        private readonly DataBindingDefinition[] _bindingDefinitions;

        #endregion

        #region Constructors

        public WhenBindingDefinition(Func<DataType, bool> condition, DataBindingDefinition[] bindingDefinitions)
        {
            _condition = condition;
            _bindingDefinitions = bindingDefinitions;
        }

        #endregion

        #region Properties

        public override DataBindingMode Mode { get { return DataBindingMode.When; } }

        #endregion

        #region Methods

        internal override DataBinding CreateBinding(DataBindingRelation relation)
        {
            return new DataBinding(relation, this);
        }

        internal override IEvaluationDependency[] UpdateTarget(DataBinding binding)
        {
            var evaluation = BindingEvaluation.BeginEvaluation(binding);
            var source = binding.Relation.Source;

            if (source != null)
            {
                // Plain CLR objects are described by a proxy data type.
                var dataObject = source as DataObject;
                var dataType = dataObject != null ? dataObject.GetDataType() : DataTypeCatalog.GetDataType(source.GetType(), true, false);

                // The inner bindings join the dependencies and are unbound with them.
                if (dataType != null && _condition(dataType))
                    evaluation.Bind(source, binding.Relation.Target, _bindingDefinitions);
            }

            return BindingEvaluation.EndEvaluation(evaluation);
        }

        #endregion
    }
}
