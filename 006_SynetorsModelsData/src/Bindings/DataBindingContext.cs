namespace Synetors.Models.Data.Bindings
{
    using Synetors.Models.Data.Bindings.Evaluation;

    /// <summary>
    /// The entry point of the binding engine: pairs source and target objects and binds them with
    /// binding definitions. Evaluations made for its bindings see its settings object.
    /// </summary>
    public class DataBindingContext
    {
        private readonly DataObject _settings;

        public DataBindingContext()
        {
        }

        /// <param name="settings">Settings object handed to the evaluations and converters.</param>
        public DataBindingContext(DataObject settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Gets the settings object of the context, or null.
        /// </summary>
        public DataObject Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Pairs a source object with a target object in this context.
        /// </summary>
        public DataBindingRelation GetRelation(object source, object target)
        {
            return new DataBindingRelation(this, source, target);
        }

        /// <summary>
        /// Binds the pair with the definition and brings the target up to date with the source.
        /// </summary>
        /// <returns>The live binding, to unbind later; null for a binding that is done once applied (one-time).</returns>
        public DataBinding Bind(DataBindingRelation relation, DataBindingDefinition definition)
        {
            DataBinding binding = definition.CreateBinding(relation);

            if (binding != null)
                binding.UpdateTarget();

            return binding;
        }

        /// <summary>
        /// Called when a binding created a new object for a source object, before the bindings of
        /// its group are applied to it. Does nothing by default.
        /// </summary>
        protected internal virtual void NotifyBindingGroupCreatedObject(object source, object newObject, DataEvaluation evaluation)
        {
        }

        /// <summary>
        /// Called once the bindings of a group have been applied to an object made for a source
        /// object. Does nothing by default.
        /// </summary>
        protected internal virtual void NotifyBindingGroupAppliedObject(object source, object newObject, DataEvaluation evaluation)
        {
        }
    }
}
