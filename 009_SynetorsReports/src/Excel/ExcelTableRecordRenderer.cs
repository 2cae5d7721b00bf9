namespace Synetors.Reports.Excel
{
    using Synetors.Reports.Engine;

    /// <summary>
    /// Represents the Excel implementation of the <see cref="IReportItemRenderer"/> interface.
    /// </summary>
    [ItemRenderer(ReportItemType = typeof(Synetors.Reports.Instance.TableRecord), Platform = new string[] { "XLS", "XLSX" })]
    class ExcelTableRecordRenderer : IReportItemRenderer
    {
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
            var tableRecord = element as Synetors.Reports.Instance.TableRecord;

            if (excelDocument == null || tableRecord == null)
                return Synetors.Reports.Instance.RenderResult.RenderFailed;

            // A record produces no cells of its own; its fields are placed one by one by their own
            // renderer.
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        /// <summary>
        /// Ends the rendering of the renderable element.
        /// </summary>
        /// <param name="document">The document in which the element was rendered.</param>
        /// <param name="element">The element that was rendered</param>
        /// <returns><see cref="RenderResult"/></returns>
        public Synetors.Reports.Instance.RenderResult EndRender(Synetors.Reports.Instance.IRenderableElementRenderer document, Synetors.Reports.Instance.IRenderableElement element)
        {
            return Synetors.Reports.Instance.RenderResult.DoNotRender;
        }

        #endregion // Public

        #endregion // Methods
    }
}
