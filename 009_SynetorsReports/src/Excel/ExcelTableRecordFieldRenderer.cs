/*
 * Formats the borders of the worksheet cell that holds one table field when a table is exported to
 * XLS or XLSX. BeginRender asks the document's layout manager to place the field using the span
 * lists stored on the document. It then takes the cell chosen there, or that cell's merged region,
 * and hands the format to SetBorders. SetBorders reads the owning table's border and grid line
 * settings, records their transparency on the document, and calls one helper per side. Each helper
 * draws the table border on an outer edge and falls back to the grid line style elsewhere;
 * EndRender does no work.
 */
namespace Synetors.Reports.Excel
{
    using Synetors.Reports.Engine;
    using TableRecordField = Synetors.Reports.Instance.TableRecordField;

    /// <summary>
    /// Represents the Excel implementation of the <see cref="IReportItemRenderer"/> interface.
    /// </summary>
    [ItemRenderer(ReportItemType = typeof(Synetors.Reports.Instance.TableRecordField), Platform = new string[] { "XLS", "XLSX" })]
    class ExcelTableRecordFieldRenderer : IReportItemRenderer
    {
        #region Methods

        #region Public

        /// <summary>
        /// Renders an element.
        /// </summary>
        /// <param name="document">A reference to the document in which the element will be rendered. The document should already be initialized.</param>
        /// <param name="element">An element that will be rendered.</param>
        /// <returns>A value indicating the result of the <see cref="RenderResult"/></returns>
        public Synetors.Reports.Instance.RenderResult BeginRender(Synetors.Reports.Instance.IRenderableElementRenderer document, Synetors.Reports.Instance.IRenderableElement element)
        {
            var excelDocument = document as ExcelDocument;
            var tableRecordField = element as TableRecordField;

            // A document or element of the wrong type stops rendering with RenderFailed before the
            // layout manager or any cell is touched.
            if (excelDocument == null || tableRecordField == null)
                return Synetors.Reports.Instance.RenderResult.RenderFailed;

            // Sets Row, Column and their spans from the cumulative TableColumnSpans and
            // TableRowSpans on the document, so those lists must already be filled for the field's
            // table.
            excelDocument.LayoutManager.AdjustCellPosition(tableRecordField);

            // Reading CurrentCell can move the row down past occupied or merged cells, and it
            // merges the target range when a span is larger than one.
            var cell = excelDocument.LayoutManager.CurrentCell;
            var cellFormat = cell.CellFormat;
            // When the cell belongs to a merged region, the borders go on the region's format so
            // they frame the whole region rather than only its top-left cell.
            if (cell.AssociatedMergedCellsRegion != null)
                cellFormat = cell.AssociatedMergedCellsRegion.CellFormat;

            SetBorders(excelDocument, tableRecordField, cellFormat);
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        /// <summary>
        /// Ends the rendering of the <see cref="IRenderableElement"/>.
        /// </summary>
        /// <param name="document">The document in which the element was rendered.</param>
        /// <param name="element">The element that was rendered</param>
        public Synetors.Reports.Instance.RenderResult EndRender(Synetors.Reports.Instance.IRenderableElementRenderer document, Synetors.Reports.Instance.IRenderableElement element)
        {
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        #endregion // Public

        #region Private
        
        static void SetBorders(ExcelDocument excelDocument, TableRecordField tableRecordField, Synetors.Documents.Excel.IWorksheetCellFormat cellFormat)
        {
            // The field's parent's parent is cast directly to Table, so any other ancestor type
            // throws an InvalidCastException here.
            var table = (Synetors.Reports.Instance.Table)tableRecordField.Parent.Parent;
            var gridLinesThickness = table.GridLinesThickness;
            var tableBorderThickness = table.BorderThickness;
            var gridLinesColor = table.GridLinesColor;
            var tableBorderColor = table.BorderColor;
            // A colour with alpha 0 marks the table border as absent; the flag is kept on the
            // document and passed to every side helper.
            excelDocument.IsTableBorderColorTransparent = ExcelDocument.GetWinColor(tableBorderColor).A == 0x00;
            // Grid lines count as transparent either for an alpha of 0 or for a thickness of
            // exactly zero.
            excelDocument.IsGridLinesTransparent = ExcelDocument.GetWinColor(gridLinesColor).A == 0x00 || gridLinesThickness.Value == 0d;
            // A continuation table leaves the top border of its cells as it was, while left,
            // bottom and right are always written.
            if (!table.Continuation)
                SetTopBorder(tableRecordField, cellFormat, tableBorderThickness, tableBorderColor, gridLinesThickness, gridLinesColor, excelDocument.IsTableBorderColorTransparent);
            SetLeftBorder(tableRecordField, cellFormat, tableBorderThickness, tableBorderColor, gridLinesThickness, gridLinesColor, excelDocument.IsTableBorderColorTransparent);
            SetBottomBorder(tableRecordField, table, cellFormat, tableBorderThickness, tableBorderColor, gridLinesThickness, gridLinesColor, excelDocument.IsTableBorderColorTransparent);
            SetRightBorder(tableRecordField, table, cellFormat, tableBorderThickness, tableBorderColor, gridLinesThickness, gridLinesColor, excelDocument.IsTableBorderColorTransparent);
        }

        static void SetTopBorder(TableRecordField tableRecordField, Synetors.Documents.Excel.IWorksheetCellFormat cellFormat, Thickness tableBorderThickness, Color tableBorderColor, Measure gridLinesThickness, Color gridLinesColor, bool isTableBorderTransparent)
        {
            // Only first-row fields sit on the top edge; with a transparent table border they take
            // the grid line style like inner cells.
            if (tableRecordField.Row == 0 && !isTableBorderTransparent)
            {
                // A top thickness of zero also drops through to the grid line style below instead
                // of leaving the edge bare.
                if (tableBorderThickness.Top.Value > 0d)
                {
                    cellFormat.TopBorderStyle = ExcelDocument.GetBorderStyle(tableBorderThickness.Top);
                    // The colour is written only for a visible style, so a None style keeps
                    // whatever colour the format already had.
                    if (cellFormat.TopBorderStyle != Synetors.Documents.Excel.CellBorderLineStyle.None)
                    {
                        cellFormat.TopBorderColor = ExcelDocument.GetWinColor(tableBorderColor);
                    }

                    // Returning here keeps the grid line style below from overwriting the table
                    // border just set.
                    return;
                }
            }

            // Fallback for inner edges and for outer edges without a usable table border.
            cellFormat.TopBorderStyle = ExcelDocument.GetBorderStyle(gridLinesThickness);
            if (cellFormat.TopBorderStyle != Synetors.Documents.Excel.CellBorderLineStyle.None)
            {
                cellFormat.TopBorderColor = ExcelDocument.GetWinColor(gridLinesColor);
            }
        }

        static void SetLeftBorder(TableRecordField tableRecordField, Synetors.Documents.Excel.IWorksheetCellFormat cellFormat, Thickness tableBorderThickness, Color tableBorderColor, Measure gridLinesThickness, Color gridLinesColor, bool isTableBorderTransparent)
        {
            // Same rule as the top edge, applied to fields in the first column.
            if (tableRecordField.Column == 0 && !isTableBorderTransparent)
            {
                if (tableBorderThickness.Left.Value > 0d)
                {
                    cellFormat.LeftBorderStyle = ExcelDocument.GetBorderStyle(tableBorderThickness.Left);
                    if (cellFormat.LeftBorderStyle != Synetors.Documents.Excel.CellBorderLineStyle.None)
                    {
                        cellFormat.LeftBorderColor = ExcelDocument.GetWinColor(tableBorderColor);
                    }

                    return;
                }
            }

            cellFormat.LeftBorderStyle = ExcelDocument.GetBorderStyle(gridLinesThickness);
            if (cellFormat.LeftBorderStyle != Synetors.Documents.Excel.CellBorderLineStyle.None)
            {
                cellFormat.LeftBorderColor = ExcelDocument.GetWinColor(gridLinesColor);
            }
        }

        static void SetBottomBorder(TableRecordField tableRecordField, Synetors.Reports.Instance.Table table, Synetors.Documents.Excel.IWorksheetCellFormat cellFormat, Thickness tableBorderThickness, Color tableBorderColor, Measure gridLinesThickness, Color gridLinesColor, bool isTableBorderTransparent)
        {
            // A field is on the bottom edge when its last record reaches the end of the table and
            // the table is not split. With 5 records, Row 3 and RowSpan 2 give 5, which is not
            // less than 5, so the table border is used. Row 2 with RowSpan 2 gives 4 and takes
            // grid lines.
            if (!table.SplittedItem && !(tableRecordField.Row + tableRecordField.RowSpan < table.Records.Count) && !isTableBorderTransparent)
            {
                if (tableBorderThickness.Bottom.Value > 0d)
                {
                    cellFormat.BottomBorderStyle = ExcelDocument.GetBorderStyle(tableBorderThickness.Bottom);
                    if (cellFormat.BottomBorderStyle != Synetors.Documents.Excel.CellBorderLineStyle.None)
                    {
                        cellFormat.BottomBorderColor = ExcelDocument.GetWinColor(tableBorderColor);
                    }

                    return;
                }
            }

            cellFormat.BottomBorderStyle = ExcelDocument.GetBorderStyle(gridLinesThickness);
            if (cellFormat.BottomBorderStyle != Synetors.Documents.Excel.CellBorderLineStyle.None)
            {
                cellFormat.BottomBorderColor = ExcelDocument.GetWinColor(gridLinesColor);
            }
        }

        static void SetRightBorder(TableRecordField tableRecordField, Synetors.Reports.Instance.Table table, Synetors.Documents.Excel.IWorksheetCellFormat cellFormat, Thickness tableBorderThickness, Color tableBorderColor, Measure gridLinesThickness, Color gridLinesColor, bool isTableBorderTransparent)
        {
            // A field is on the right edge when its columns reach the column count. With 4 column
            // widths, Column 2 and ColumnSpan 2 give 4, so the table border is used, while Column
            // 1 and ColumnSpan 2 give 3 and take grid lines.
            if (tableRecordField.Column + tableRecordField.ColumnSpan >= table.ColumnWidths.Count && !isTableBorderTransparent)
            {
                if (tableBorderThickness.Right.Value > 0d)
                {
                    cellFormat.RightBorderStyle = ExcelDocument.GetBorderStyle(tableBorderThickness.Right);
                    if (cellFormat.RightBorderStyle != Synetors.Documents.Excel.CellBorderLineStyle.None)
                    {
                        cellFormat.RightBorderColor = ExcelDocument.GetWinColor(tableBorderColor);
                    }

                    return;
                }
            }

            cellFormat.RightBorderStyle = ExcelDocument.GetBorderStyle(gridLinesThickness);
            if (cellFormat.RightBorderStyle != Synetors.Documents.Excel.CellBorderLineStyle.None)
            {
                cellFormat.RightBorderColor = ExcelDocument.GetWinColor(gridLinesColor);
            }
        }

        #endregion // Private

        #endregion // Methods
    }
}
