using System.Windows;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Provides access to localize strings.
    /// </summary>
    public sealed class Localized
    {
        /// <summary>
        /// Shared by every Localized instance. Resource is an instance property so that XAML
        /// bindings can reach it.
        /// </summary>
        private static readonly SR ResourceInstance = new SR();

        /// <summary>
        /// Gets localized string resources.
        /// </summary>
        public SR Resource
        {
            get
            {
                return ResourceInstance;
            }
        }
    }
}
