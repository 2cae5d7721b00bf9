/*
 * Renders an element in two phases, BeginRender and EndRender. Each phase receives the same
 * document renderer and element and returns a RenderResult.
 */
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    internal interface IReportItemRenderer
    {
        Synetors.Reports.Instance.RenderResult BeginRender( Synetors.Reports.Instance.IRenderableElementRenderer document, Synetors.Reports.Instance.IRenderableElement element );

        Synetors.Reports.Instance.RenderResult EndRender( Synetors.Reports.Instance.IRenderableElementRenderer document, Synetors.Reports.Instance.IRenderableElement element );
    }
}
