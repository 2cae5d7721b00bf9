namespace Synetors.Reports.Excel
{
    using Synetors.Reports.Engine;
    using Table = Synetors.Reports.Instance.Table;

    /// <summary>
    /// Represents the Excel implementation of the <see cref="IReportItemRenderer"/> interface.
    /// </summary>
    [ItemRenderer(ReportItemType = typeof(Synetors.Reports.Instance.Table), Platform = new string[] { "XLS", "XLSX" })]
    class ExcelTableRenderer : IReportItemRenderer
    {
        #region Constants

        // The value is internal so that other renderers in this assembly can use it.
        internal const int CellMargin = 5;

        #endregion // Constants

        #region Methods

        #region Public

        /// <summary>
        /// Renders an element.
        /// </summary>
        /// <param name="document">A reference to the document in which the element will be rendered. The document should already be initialized.</param>
        /// <param name="element">An element that will be rendered.</param>
        /// <returns>A value indicating the result of the <see cref="RenderResult"/>.</returns>
        public Synetors.Reports.Instance.RenderResult BeginRender(Synetors.Reports.Instance.IRenderableElementRenderer document, Synetors.Reports.Instance.IRenderableElement element)
        {
            var excelDocument = document as ExcelDocument;
            var table = element as Table;

            if (excelDocument == null || table == null)
                return Synetors.Reports.Instance.RenderResult.RenderFailed;

            // The position is fixed only for the outermost table; a nested or repeated BeginRender
            // while InTable is set reuses the first row and column already recorded.
            if (!excelDocument.InTable)
            {
                excelDocument.LayoutManager.AdjustCellPosition(table);
                excelDocument.InTable = true;
                excelDocument.FirstTableColumn = excelDocument.LayoutManager.Column;
                excelDocument.FirstTableRow = excelDocument.LayoutManager.Row;
            }

            // The span lists are rebuilt on every call, because fields look up their worksheet
            // position from these running totals.
            excelDocument.TableColumnSpans = excelDocument.LayoutManager.CalculateColspansForTable(excelDocument.FirstTableColumn, table);
            excelDocument.TableRowSpans = excelDocument.LayoutManager.CalculateRowspansForTable(excelDocument.FirstTableRow, table);
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        /// <summary>
        /// Ends the rendering of the renderable element.
        /// </summary>
        /// <param name="document">The document in which the element was rendered.</param>
        /// <param name="element">The element that was rendered</param>
        /// <returns>A value indicating the result of the <see cref="RenderResult"/>.</returns>
        public Synetors.Reports.Instance.RenderResult EndRender(Synetors.Reports.Instance.IRenderableElementRenderer document, Synetors.Reports.Instance.IRenderableElement element)
        {
            var excelDocument = document as ExcelDocument;
            var table = element as Table;

            if (excelDocument == null || table == null)
                return Synetors.Reports.Instance.RenderResult.RenderFailed;

            // A table in another table's field gives the outer table its span lists back for the
            // outer fields still to come.
            var field = table.Parent as Synetors.Reports.Instance.TableRecordField;
            if (field != null)
                return BeginRender(document, (Table)field.Parent.Parent);

            // Clearing the flag lets the next table pick its own first worksheet row and column.
            excelDocument.InTable = false;
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        #endregion // Public

        #endregion // Methods
    }
}
