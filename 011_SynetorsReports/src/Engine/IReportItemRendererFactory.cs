using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Defines contract for retrieving reporting renderers.
    /// </summary>
    internal interface IReportItemRendererFactory
    {
        /// <summary>
        /// Chooses the renderer matching the given element's kind.
        /// </summary>
        IReportItemRenderer GetRenderer( IRenderableElement item );
    }
}
