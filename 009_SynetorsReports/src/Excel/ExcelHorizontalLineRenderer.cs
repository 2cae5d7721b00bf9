/*
 * Registers a horizontal-line renderer for the XLS and XLSX platforms; its BeginRender always
 * reports RenderFailed and its EndRender always returns DoNotRender, so it never draws a line.
 */
using Synetors.Documents.Excel;
using Synetors.Reports.Instance;
using Synetors.Reports.Engine;
namespace Synetors.Reports.Excel
{
    [ItemRenderer(ReportItemType = typeof(Instance.HorizontalLine), Platform = new[] { ExcelDocument.Excel2003, ExcelDocument.Excel2007 })]
    internal class ExcelHorizontalLineRenderer : IReportItemRenderer
    {                           
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.RenderFailed;
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }
    }
}
