using System.Diagnostics.CodeAnalysis;
using Synetors.Documents.Reports.Report;
using Synetors.Documents.Reports.Report.Grid;
using Synetors.Reports.Engine;
using Synetors.Documents.Reports.Graphics;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// Element renderer for TableRenderer objects.
    /// </summary>
    [ItemRenderer(Platform = new[] { PdfDocument.Pdf, PdfDocument.Xps }, ReportItemType = typeof(Table))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Will be instantiated by MEF")]
    internal sealed class PdfTableRenderer : IReportItemRenderer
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
            Synetors.Reports.Instance.Table table = element as Synetors.Reports.Instance.Table;
            if (pdfDocument == null || table == null)
            {
                return Synetors.Reports.Instance.RenderResult.RenderFailed;
            }

            ISite newRoot = pdfDocument.CurrentRoot.AddSite((float)table.PositionXInPt, (float)table.PositionYInPt);
            IGrid grid = newRoot.AddGrid(0, 0);
            
            // Columns are added only when the number of widths equals the column count; otherwise
            // the array keeps null entries.
            pdfDocument.Columns = new IGridColumn[table.ColumnsCount];

            double originalWidth = table.WidthInPt;
            double originalHeight = table.HeightInPt;
            // The grid is the table size less its border: a 200 pt wide table with 2 pt left and
            // right borders gives a 196 pt grid.
            double width = originalWidth - (table.BorderThickness.Left.InPoints + table.BorderThickness.Right.InPoints);
            double height = originalHeight - (table.BorderThickness.Top.InPoints + table.BorderThickness.Bottom.InPoints);
            
            if (table.ColumnWidths.Count == table.ColumnsCount)
            {
                for (int i = 0; i < table.ColumnsCount; i++)
                {
                    pdfDocument.Columns[i] = grid.AddColumn();
                    // Column widths are stored in pixels (as the engine's table processor sets
                    // them) and converted to points here.
                    pdfDocument.Columns[i].Width = new FixedWidth((float)Measure.ConvertTo(table.ColumnWidths[i], Unit.Pixel, Unit.Point));
                }
            }

            newRoot.Width = new FixedWidth((float)originalWidth);
            newRoot.Height = new FixedHeight((float)originalHeight);
            grid.Width = new FixedWidth((float)width);
            grid.Height = new FixedHeight((float)height);

            // The outer border is drawn at twice its set width; a zero width keeps the grid's
            // current border.
            newRoot.Borders.Left = PdfDocument.GetDoubledBorder(table.BorderThickness.Left, table.BorderColor) ?? grid.Borders.Left;
            newRoot.Borders.Top = PdfDocument.GetDoubledBorder(table.BorderThickness.Top, table.BorderColor) ?? grid.Borders.Top;
            newRoot.Borders.Right = PdfDocument.GetDoubledBorder(table.BorderThickness.Right, table.BorderColor) ?? grid.Borders.Right;
            newRoot.Borders.Bottom = PdfDocument.GetDoubledBorder(table.BorderThickness.Bottom, table.BorderColor) ?? grid.Borders.Bottom;
            
            Border border = PdfDocument.GetBorder(table.GridLinesThickness, table.GridLinesColor);
            // Returning the grid lets the engine register it, so record renderers can add rows to
            // it.
            grid.Borders.All = border ?? grid.Borders.Left;

            pdfDocument.CurrentColumn = 0;

            return new Synetors.Reports.Instance.RenderResult(grid);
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
