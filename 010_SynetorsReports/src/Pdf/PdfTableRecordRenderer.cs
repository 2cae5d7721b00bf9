using System.Diagnostics.CodeAnalysis;
using Synetors.Documents.Reports.Report;
using Synetors.Documents.Reports.Report.Grid;
using Synetors.Reports.Engine;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// TableRecordRenderer.
    /// </summary>
    [ItemRenderer(Platform = new[] { PdfDocument.Pdf, PdfDocument.Xps }, ReportItemType = typeof(TableRecord))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Will be instantiated by MEF")]
    internal sealed class PdfTableRecordRenderer : IReportItemRenderer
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
            PdfDocument pdfDocument = document as PdfDocument;
            TableRecord tableRecord = element as TableRecord;
            if (pdfDocument == null || tableRecord == null)
            {
                return Synetors.Reports.Instance.RenderResult.RenderFailed;
            }

            // The parent table must already be registered as a grid; the indexer throws if it is
            // missing.
            IGrid grid = pdfDocument.RenderedElements[tableRecord.Parent] as IGrid;
            if (grid == null)
            {
                return Synetors.Reports.Instance.RenderResult.RenderFailed;
            }

            IGridRow newRow = grid.AddRow();
            newRow.Height = new FixedHeight((float)tableRecord.HeightInPt);
            // The row is stored so that field renderers for this record can add their cells to it.
            pdfDocument.RenderedElements[tableRecord] = newRow;

            // Each record starts counting its cells again from the first column.
            pdfDocument.CurrentColumn = 0;

            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        /// <summary>
        /// Called after the item was rendered.
        /// </summary>
        /// <param name="document">Document that contains definition of the report.</param>
        /// <param name="element">Element to render.</param>
        /// <returns>Information about result of this operation.</returns>
        public Synetors.Reports.Instance.RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        #endregion
    }
}
