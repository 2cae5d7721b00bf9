/*
 * Renders a report section on the worksheet. BeginRender points the layout manager at the section,
 * paints the section's background over its rows, and runs a post-processing visitor when the
 * section requires it. EndRender empties the shape queue that item renderers fill: it adds the
 * shapes in ascending z-index and runs each shape's deferred action right after that shape is
 * added. It then clears the queue and sets the layout column back to 0 for the next section.
 */
namespace Synetors.Reports.Excel
{
    using System.Linq;
    using Synetors.Documents.Excel;
    using Synetors.Reports.Engine;
    using Synetors.Reports.Instance;

    /// <summary>
    /// A renderer that handles the rendering of the Section on the Excel
    /// </summary>
    [ItemRenderer(Platform = new[] { "XLS", "XLSX" }, ReportItemType = typeof(Section))]
    internal class ExcelSectionRenderer : IReportItemRenderer
    {
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;
            Section section = element as Section;
            if (excelDocument == null || section == null)
            {
                return RenderResult.RenderFailed;
            }

            // set current section to the layout manager
            excelDocument.LayoutManager.Section = section;

            // The section is set on the layout manager before DrawBackground asks that manager for
            // the section's rows and columns.
            DrawBackground(excelDocument, section);

            if (section.RequiresPostProcessing)
            {
                NonPagedPostProcessorVisitor postProcessVisitor = new NonPagedPostProcessorVisitor(excelDocument.Report, section);
                postProcessVisitor.VisitEnter();
            }

            return RenderResult.DoNotRender;
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;
            Section section = element as Section;
            if (excelDocument == null || section == null)
            {
                return RenderResult.RenderFailed;
            }

            // Apply all deferred additions of shapes in z-index ascending order
            var shapes = from p in excelDocument.ShapesToAdd
                         orderby p.Value.Item1
                         select p.Key;
            // Lower z-index is added first, so a shape queued with z-index 2 is added after those
            // with 0 and 1, whatever order they were queued in.
            foreach (WorksheetShape shape in shapes)
            {
                excelDocument.ActiveWorksheet.Shapes.Add(shape);

                // apply deferred operations on shapes
                var deferredShapeOperation = excelDocument.ShapesToAdd[shape].Item2;
                if (deferredShapeOperation != null)
                {
                    deferredShapeOperation();
                }
            }

            // Clearing after the loop leaves the next section with an empty queue; the enumeration
            // over the query has already finished here.
            excelDocument.ShapesToAdd.Clear();

            // reset the manager to point to the first column
            excelDocument.LayoutManager.Column = 0;

            return RenderResult.DoNotRender;
        }

        private static void DrawBackground(ExcelDocument excelDocument, Section section)
        {
            // Rows run from the item's Row plus the manager's RowOffset for RowSpan rows, and
            // columns from 0 for ColumnSpan columns. Row 3 with RowOffset 10 and RowSpan 2 fills
            // rows 13 and 14.
            RowData rowDataForItem = excelDocument.LayoutManager.GetRowDataForItem(section, 0L);
            ColumnData columnDataForItem = excelDocument.LayoutManager.GetColumnDataForItem(section);

            var backgroundWinColor = ExcelDocument.GetWinColor(section.Background);
            if (backgroundWinColor.A == 0)
            {
                return;
            }

            for (int row = rowDataForItem.Row + excelDocument.LayoutManager.RowOffset; row < rowDataForItem.Row + excelDocument.LayoutManager.RowOffset + rowDataForItem.RowSpan; row++)
            {
                for (int col = 0; col < columnDataForItem.ColumnSpan; col++)
                {
                    IWorksheetCellFormat cellFormat = excelDocument.ActiveWorksheet.Rows[row].Cells[col].CellFormat;
                    // The fill is applied only when the colour is not fully transparent.
                    cellFormat.FillPatternForegroundColor = backgroundWinColor;
                    cellFormat.FillPattern = Synetors.Documents.Excel.FillPatternStyle.Solid;
                }
            }
        }
    }
}
