using System.Diagnostics.CodeAnalysis;
using Synetors.Documents.Reports.Report;
using Synetors.Reports.Engine;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Report.Section;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// Section renderer.
    /// </summary>
    [ItemRenderer(Platform = new[] { PdfDocument.Pdf, PdfDocument.Xps }, ReportItemType = typeof(Section))]
    internal sealed class PdfSectionRenderer : IReportItemRenderer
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
        public Synetors.Reports.Instance.RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            // A mismatched document or element type fails without touching the current root or
            // section.
            PdfDocument pdfDocument = document as PdfDocument;
            Synetors.Reports.Instance.Section section = element as Synetors.Reports.Instance.Section;
            if (pdfDocument == null || section == null)
            {
                return Synetors.Reports.Instance.RenderResult.RenderFailed;
            }

            // The section becomes a site at its own offset within the page root, with a fixed
            // height taken from the section.
            ISite newRoot = pdfDocument.SectionRoot.AddSite((float)section.PositionXInPt, (float)section.PositionYInPt);
            newRoot.Height = new FixedHeight((float)section.HeightInPt);
            // Later items compare their parent with CurrentSection to decide whether they are
            // placed directly on CurrentRoot, so both are set together here.
            pdfDocument.CurrentRoot = newRoot;
            pdfDocument.CurrentSection = section;

            // The background colour string is parsed on every section, so an unparsable value
            // surfaces here rather than being skipped.
            Synetors.Documents.Reports.Graphics.Color color = PdfDocument.GetColor(section.Background.Value);
            newRoot.Background = new Background(color);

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
