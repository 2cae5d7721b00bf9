using System.Diagnostics.CodeAnalysis;
using Synetors.Documents.Reports.Report;
using Synetors.Reports.Engine;
using Synetors.Documents.Reports.Report.Section;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// Page renderer.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Will be instantiated by MEF")]
    [ItemRenderer(Platform = new[] { PdfDocument.Pdf, PdfDocument.Xps }, ReportItemType = typeof(Page))]
    internal sealed class PdfPageRenderer : IReportItemRenderer
    {
        /// <overloads><summary>
        /// Called before the item is rendered.
        /// </summary>
        /// <param name="document">Document that contains definition of the report.</param>
        /// <param name="element">Element to render.</param>
        /// <summary>
        /// Called before the item is rendered.
        /// </summary>
        /// <param name="document">Document that contains definition of the report.</param>
        /// <param name="element">Element to render.</param>
        /// <returns>True if element should be rendered.</returns>
        /// </overloads>
        /// <seealso cref="IReportItemRenderer"/>
        #region IReportItemRenderer Members

        /// <summary>
        /// Called before the item is rendered.
        /// </summary>
        /// <param name="document">Document that contains definition of the report.</param>
        /// <param name="element">Element to render.</param>
        /// <returns>Information about result of this operation.</returns>
        public Synetors.Reports.Instance.RenderResult BeginRender(
            IRenderableElementRenderer document,
            IRenderableElement element)
        {
            // A document of another type or an element that is not a page makes the renderer
            // report failure and add nothing.
            PdfDocument pdfDocument = document as PdfDocument;
            Synetors.Reports.Instance.Page page = element as Synetors.Reports.Instance.Page;
            if (pdfDocument == null || page == null)
            {
                return Synetors.Reports.Instance.RenderResult.RenderFailed;
            }

            // Each page opens a new section in the output report, so every later renderer writes
            // into the section created here.
            pdfDocument.Section = pdfDocument.PdfReport.AddSection();
            float width, height;
            // Landscape swaps the paper's sides: a 612 by 792 point sheet becomes a 792 by 612
            // point page.
            if (page.PageSettings.Landscape)
            {
                height = (float)page.PageSettings.PaperSize.Width.InPoints;
                width = (float)page.PageSettings.PaperSize.Height.InPoints;
            }
            else
            {
                width = (float)page.PageSettings.PaperSize.Width.InPoints;
                height = (float)page.PageSettings.PaperSize.Height.InPoints;
            }

            pdfDocument.Section.PageSize = new PageSize(width, height);
            // Only the right margin is copied from the page settings; the other margins keep the
            // section's own values.
            if (page.PageSettings.Margin != null)
            {
                pdfDocument.Section.PageMargins.Right = (float)page.PageSettings.Margin.Right.InPoints;
            }

            // The site created here is the parent that section renderers place their content into,
            // so it must exist before any section renders.
            pdfDocument.SectionRoot = pdfDocument.Section.AddSite();
            // DoNotRender tells the engine this renderer has already built its output for the
            // page.
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        /// <summary>
        /// Called after the item was rendered.
        /// </summary>
        /// <param name="document">Document that contains definition of the report.</param>
        /// <param name="element">Element to render.</param>
        /// <returns>Information about result of this operation.</returns>
        public Synetors.Reports.Instance.RenderResult EndRender(
            IRenderableElementRenderer document,
            IRenderableElement element)
        {
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        #endregion
    }
}
