namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Used to group bindings, allowing to check the type of the source or target object before applying the synchronization.
    /// </summary>
    internal class WhenSingleBinding : DataBinding
    {
        /// <summary>
        /// Null when the condition did not hold for the source at construction.
        /// </summary>
        private readonly DataBinding _binding;

        public WhenSingleBinding(DataBindingRelation relation, DataBindingDefinition definition)
            : base(relation, definition)
        {
            // The definition is always a WhenSingleBindingDefinition, since only that class
            // creates this binding.
            var whenSingle = (WhenSingleBindingDefinition)definition;

            _binding = whenSingle.CreateConditionalBinding(relation);
        }

        public DataBinding Binding { get { return _binding; } }

        public override void Unbind()
        {
            // Releases this binding's own dependencies before unbinding the inner binding.
            base.Unbind();
            if (_binding != null)
            {
                _binding.Unbind();
            }
        }
    }
}
