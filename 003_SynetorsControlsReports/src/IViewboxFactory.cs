using System.Windows.Controls;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Represents an entity that manages UI elements.
    /// </summary>
    internal interface IViewboxFactory
    {
        /// <summary>
        /// Gets the viewbox that is available to display a page.
        /// </summary>
        Viewbox GetChildViewbox();

        /// <summary>
        /// Hides the specified viewbox and makes it available it for usage.
        /// </summary>
        /// <param name="viewbox">The viewbox.</param>
        void ReleaseViewbox(Viewbox viewbox);

        /// <summary>
        /// Sets the root viewbox.
        /// </summary>
        Viewbox RootViewbox { set; }

        /// <summary>
        /// Both settable and readable here, unlike RootViewbox, which has only a setter.
        /// </summary>
        bool IsVisualReady { get; set; }
    }
}
