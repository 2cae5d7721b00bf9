using Synetors.Documents.Reports.Report;
using Synetors.Documents.Reports.Report.Grid;
using Synetors.Reports.Engine;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// Element renderer for TableRecordField objects.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Will be instantiated by MEF")]
    [ItemRenderer(Platform = new[] { PdfDocument.Pdf, PdfDocument.Xps }, ReportItemType = typeof(TableRecordField))]
    internal sealed class PdfTableRecordFieldRenderer : IReportItemRenderer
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
            // A mismatched document or element type fails before any cell is added.
            PdfDocument pdfDocument = document as PdfDocument;
            TableRecordField recordField = element as TableRecordField;
            if (pdfDocument == null || recordField == null)
            {
                return Synetors.Reports.Instance.RenderResult.RenderFailed;
            }

            // The parent record must already have been rendered as a row; the indexer throws if
            // the record is missing from RenderedElements.
            IGridRow row = pdfDocument.RenderedElements[recordField.Parent] as IGridRow;
            if (row == null)
            {
                return Synetors.Reports.Instance.RenderResult.RenderFailed;
            }

            IGridCell cell = row.AddCell();
            // Column and row spans are copied unchanged from the field.
            cell.ColSpan = recordField.ColumnSpan;
            cell.RowSpan = recordField.RowSpan;

            // The field's grandparent is assumed to be the table; the cast throws for any other
            // type.
            Synetors.Reports.Instance.Table table = (Synetors.Reports.Instance.Table)recordField.Parent.Parent;

            Border border = PdfDocument.GetBorder(table.GridLinesThickness, table.GridLinesColor);
            // A null border from a zero grid-line width leaves each existing cell border
            // unchanged.
            cell.Borders.Left = border ?? cell.Borders.Left;
            cell.Borders.Top = border ?? cell.Borders.Top;
            cell.Borders.Bottom = border ?? cell.Borders.Bottom;
            cell.Borders.Right = border ?? cell.Borders.Right;
            // The cell is one grid-line thickness taller than its item, so a 20 pt item with a 1
            // pt grid line gives a 21 pt cell.
            cell.Height = new FixedHeight((float)(recordField.Item.HeightInPt + table.GridLinesThickness.InPoints));

            pdfDocument.CurrentColumn++;

            // Returning the cell lets the engine register it, so items inside the field can find
            // it as their parent cell.
            return new Synetors.Reports.Instance.RenderResult(cell);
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
