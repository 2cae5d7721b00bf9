/*
 * Renders a horizontal line item for PDF and XPS as a centred rule inside a group. The group goes
 * on the current root at the line's own position when the line sits directly in the current
 * section, or when its parent was not rendered as a grid cell. Otherwise the group is created
 * inside the grid cell its parent rendered to, and that cell is centred too. The group is sized
 * only on axes with a non-zero size, and the rule takes its pen from the line's colour, thickness
 * in points and style.
 */
using Synetors.Documents.Reports.Report;
using Synetors.Reports.Engine;
using Synetors.Documents.Reports.Report.Grid;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    [ItemRenderer(Platform = new string[] { "PDF", "XPS" }, ReportItemType = typeof(HorizontalLine))]
    internal class PdfHorizontalLineRenderer : IReportItemRenderer
    {
        #region IReportItemRenderer Members

        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            PdfDocument pdfDocument = document as PdfDocument;
            HorizontalLine line = element as HorizontalLine;

            if (pdfDocument == null || line == null)
            {
                return RenderResult.RenderFailed;
            }

            IGroup horizontalLineContainer;

            if (line.Parent == pdfDocument.CurrentSection)
                horizontalLineContainer = pdfDocument.CurrentRoot.AddGroup((float)line.PositionXInPt, (float)line.PositionYInPt);
            else
            {
                object objectCell = null;
                // vertical lines are containers so when they are in Grid we have to check
                IGridCell gridCell = null;

                // The parent's rendered output is looked up in RenderedElements; a missing entry,
                // or one that is not an IGridCell, falls back to absolute placement on the current
                // root.
                if (line.Parent != null && pdfDocument.RenderedElements.TryGetValue(line.Parent, out objectCell))
                {
                    gridCell = objectCell as IGridCell;
                }

                horizontalLineContainer = gridCell == null ?
                    pdfDocument.CurrentRoot.AddGroup((float)line.PositionXInPt, (float)line.PositionYInPt) :
                    gridCell.AddGroup();

                if (gridCell != null)
                {
                    gridCell.Alignment.Vertical = PdfDocument.GetVerticalAlignment(VerticalAlign.Middle);
                    gridCell.Alignment.Horizontal = PdfDocument.GetHorizontalAlignment(TextAlign.Center);
                }
            }

            horizontalLineContainer.Alignment.Vertical = PdfDocument.GetVerticalAlignment(VerticalAlign.Middle);
            horizontalLineContainer.Alignment.Horizontal = PdfDocument.GetHorizontalAlignment(TextAlign.Center);

            // A zero height or width leaves the group's default sizing on that axis instead of
            // fixing it to 0.
            if (line.HeightInPt != 0)
            {
                horizontalLineContainer.Height = new FixedHeight((float)line.HeightInPt);
            }

            if (line.WidthInPt != 0)
            {
                horizontalLineContainer.Width = new FixedWidth((float)line.WidthInPt);
            }

            var lineRule = horizontalLineContainer.AddRule();
            lineRule.Pen = PdfDocument.GetPen(line.LineColor.Value, (float)line.LineThickness.InPoints, line.LineStyle);

            return new RenderResult(horizontalLineContainer);
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        #endregion
    }
}
