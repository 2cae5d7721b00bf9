namespace Synetors.Controls.Reports
{
    using System.Windows;

    /// <summary>
    /// Represents a collection of <see cref="Parameter"/> instances.
    /// </summary>
    public sealed class ParameterCollection : DependencyObjectCollection<Parameter>
    {
        /// <summary>
        /// Initializes a new instance of the ParameterCollection class.
        /// </summary>
        public ParameterCollection()
        {
        }
    }
}
