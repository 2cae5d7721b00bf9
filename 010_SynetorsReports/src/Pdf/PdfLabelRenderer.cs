/*
 * Renders a label item for PDF and XPS as a text element inside a group. GetLabelContainer places
 * the group either on the current root at the label's position or inside the grid cell its parent
 * rendered to, and reports through isNotCell which case applied. BeginRender puts background,
 * borders and vertical alignment on the group only outside a cell, because inside a cell those go
 * onto the cell itself. The text element is sized inside the borders and padded, and it gets font,
 * brush, background and alignment only when the label has text.
 */
using System.Diagnostics.CodeAnalysis;
using Synetors.Reports.Engine;
using Synetors.Documents.Reports.Report;
using Synetors.Documents.Reports.Report.Text;
using Synetors.Documents.Reports.Report.Grid;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    [ItemRenderer(Platform = new string[] { "PDF", "XPS" }, ReportItemType = typeof(Label))]
    internal class PdfLabelRenderer : IReportItemRenderer
    {
        #region IReportItemRenderer Members

        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            PdfDocument pdfDocument = document as PdfDocument;
            Label label = element as Label;

            if (pdfDocument == null || label == null)
            {
                return RenderResult.RenderFailed;
            }

            bool isNotCell;
            IGroup labelContainer = GetLabelContainer(pdfDocument, label, out isNotCell);

            // Each "?? existing" fallback keeps the library's default when a helper returns null
            // for the label's value.
            labelContainer.Background = PdfDocument.GetBackground(label.Background.Value) ?? labelContainer.Background;

            if (isNotCell)
            {
                labelContainer.Borders.Left = PdfDocument.GetDoubledBorder(label.BorderThickness.Left, label.BorderColor) ?? labelContainer.Borders.Left;
                labelContainer.Borders.Top = PdfDocument.GetDoubledBorder(label.BorderThickness.Top, label.BorderColor) ?? labelContainer.Borders.Top;
                labelContainer.Borders.Right = PdfDocument.GetDoubledBorder(label.BorderThickness.Right, label.BorderColor) ?? labelContainer.Borders.Right;
                labelContainer.Borders.Bottom = PdfDocument.GetDoubledBorder(label.BorderThickness.Bottom, label.BorderColor) ?? labelContainer.Borders.Bottom;
                labelContainer.Alignment.Vertical = PdfDocument.GetVerticalAlignment(label.VerticalTextAlignment);
            }

            // The group gets a fixed size only when both sizes are non-zero; a label with either
            // size at 0 keeps the group's default sizing.
            if (label.HeightInPt != 0.0D && label.WidthInPt != 0.0D)
            {
                labelContainer.Width = new FixedWidth((float)label.WidthInPt);
                labelContainer.Height = new FixedHeight((float)label.HeightInPt);
            }

            IText labelElement = labelContainer.AddText();
            // The text area excludes the borders: a 100 x 20pt label with 1pt borders on every
            // side gets text 98pt wide and, outside a cell, 18pt high.
            labelElement.Width =  new FixedWidth((float)(label.WidthInPt - label.BorderThickness.Left.InPoints - label.BorderThickness.Right.InPoints));
            // Inside a cell the borders were given to the cell, so the text takes the group's
            // height unchanged.
            labelElement.Height = isNotCell ? new FixedHeight((float)(label.HeightInPt - label.BorderThickness.Top.InPoints - label.BorderThickness.Bottom.InPoints)) : labelContainer.Height;

            PdfDocument.SetPadding(labelElement.Paddings, label.Padding);

            // Null text leaves an empty, unstyled text element, so the label still occupies its
            // box.
            if (label.Text != null)
            {
                labelElement.Style.Font = pdfDocument.GetFontWithStyle(
                    label.FontFamily,
                    label.FontSize,
                    label.FontWeight,
                    label.FontStyle,
                    label.TextDecoration) ?? labelElement.Style.Font;

                labelElement.Style.Brush = PdfDocument.GetBrush(label.Foreground.Value) ?? labelElement.Style.Brush;

                labelElement.Background = PdfDocument.GetBackground(label.Background.Value) ?? labelElement.Background;
                labelElement.Alignment.Horizontal = PdfDocument.GetHorizontalAlignment(label.HorizontalTextAlignment);
                labelElement.Alignment.Vertical = PdfDocument.GetVerticalAlignment(label.VerticalTextAlignment);

                labelElement.AddContent(label.Text);
            }

            return new RenderResult(labelContainer);
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        #endregion

        // Creates the group that holds the label. The group goes on the current root at the
        // label's position when the label sits directly in the current section or its parent did
        // not render as a grid cell; otherwise it goes inside that cell. isNotCell is false only
        // in the cell case.
        private static IGroup GetLabelContainer(PdfDocument pdfDocument, Label label, [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "isCell", Justification = "False positive !! The message store here")] out bool isNotCell)
        {
            isNotCell = true;
            IGroup currentContainer;

            // if label is put directly in section
            if (label.Parent == pdfDocument.CurrentSection)
                currentContainer = pdfDocument.CurrentRoot.AddGroup((float)label.PositionXInPt, (float)label.PositionYInPt);
            else
            {
                // Label is most likley a grid cell.
                object objectCell = null;
                IGridCell gridCell = null;

                // The parent's rendered output is looked up in RenderedElements; a missing entry,
                // or one that is not an IGridCell, falls back to absolute placement.
                if (label.Parent != null && pdfDocument.RenderedElements.TryGetValue(label.Parent, out objectCell))
                {
                    gridCell = objectCell as IGridCell;
                }

                currentContainer = gridCell == null ?
                    pdfDocument.CurrentRoot.AddGroup((float)label.PositionXInPt, (float)label.PositionYInPt) :
                    gridCell.AddGroup();

                // In a cell, the label's background, borders and vertical alignment are applied to
                // the cell, so they cover the whole cell rather than only the label's group.
                if (gridCell != null)
                {
                    gridCell.Background = PdfDocument.GetBackground(label.Background.Value) ?? gridCell.Background;
                    gridCell.Borders.Left = PdfDocument.GetDoubledBorder(label.BorderThickness.Left, label.BorderColor) ?? gridCell.Borders.Left;
                    gridCell.Borders.Top = PdfDocument.GetDoubledBorder(label.BorderThickness.Top, label.BorderColor) ?? gridCell.Borders.Top;
                    gridCell.Borders.Right = PdfDocument.GetDoubledBorder(label.BorderThickness.Right, label.BorderColor) ?? gridCell.Borders.Right;
                    gridCell.Borders.Bottom = PdfDocument.GetDoubledBorder(label.BorderThickness.Bottom, label.BorderColor) ?? gridCell.Borders.Bottom;
                    gridCell.Alignment.Vertical = PdfDocument.GetVerticalAlignment(label.VerticalTextAlignment);

                    isNotCell = false;
                }
            }

            return currentContainer;
        }
    }
}
