namespace Synetors.Models.Data.Bindings
{
    /// <summary>
    /// The binding definitions declared together for a source type and a target type (see
    /// <see cref="DataBindings"/>).
    /// </summary>
    public class DataBindingGroup
    {
        private readonly DataBindingDefinition[] _definitions;

        public DataBindingGroup(DataBindingDefinition[] definitions)
        {
            _definitions = definitions;
        }

        /// <summary>
        /// Gets the definitions of the group.
        /// </summary>
        public DataBindingDefinition[] Definitions
        {
            get { return _definitions; }
        }
    }
}
