/*
 * Writes a report label into the worksheet, either as the current cell's value or as a floating
 * rectangle shape carrying the text. BeginRender moves the layout position past overflow when
 * outside a table and truncates the text. When a binding named Text exists, it converts that
 * binding's stored value to a typed value such as a double. The cell path writes the value into
 * the cell or its merged region and styles that format with font, fill, borders and alignment. The
 * shape path queues the rectangle by z-index and leaves SetFont to a deferred action that the
 * section runs after adding the shape to the worksheet.
 */
namespace Synetors.Reports.Excel
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Synetors.Documents.Excel;
    using Synetors.Documents.Excel.PredefinedShapes;
    using Synetors.Reports.Expressions;
    using Synetors.Reports.Instance;
    using Excel = Synetors.Documents.Excel;
    using Color = System.Drawing.Color;
    using FontStyle = Synetors.Reports.FontStyle;
    using FontWeight = Synetors.Reports.FontWeight;
    using TextDecoration = Synetors.Reports.TextDecoration;

    [Engine.ItemRenderer(Platform = new[] { "XLS", "XLSX" }, ReportItemType = typeof(Label))]
    internal class ExcelLabelRenderer : Engine.IReportItemRenderer
    {
        // Longer texts are cut to their first 32767 characters, so a 40000-character text keeps
        // characters 0 to 32766.
        private const int MaxTextLength = 32767;

        // For any label with non-null text this writes one cell value or queues one shape; an
        // empty string is still written.
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We need to catch all exceptions in this situation")]
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;
            Label label = element as Label;
            if (excelDocument == null || label == null)
            {
                return RenderResult.RenderFailed;
            }

            // A label without text gives no cell.
            if (label.Text == null)
            {
                return RenderResult.DoNotRender;
            }

            // The adjustment happens before CurrentCell is read below, so the value lands in the
            // moved cell.
            if (!excelDocument.InTable)
            {
                // if this label causes overflow, move it to the next position
                excelDocument.LayoutManager.AdjustCellPosition(label);
            }

            // The maximum string
            string labelText = label.Text.Length <= MaxTextLength ? label.Text : label.Text.Substring(0, MaxTextLength);

            // In the cell path, cellFormat is replaced by the merged region's format when the cell
            // has one.
            WorksheetCell cell = excelDocument.LayoutManager.CurrentCell;

            // The format used for the label
            Excel.IWorksheetCellFormat cellFormat = cell.CellFormat;

            // Without a binding list, or without a binding named Text, the truncated string is
            // used as the value.
            Models.Data.DataCollection<BindingValue> labelBindingValues = ReportItemProperties.GetBindingValues(label);
            object value = labelText;
            if (labelBindingValues != null)
            {
                BindingValue textBindingValue = labelBindingValues.FirstOrDefault(bv => bv.Name.Equals("Text"));
                if (textBindingValue != null)
                {
                    if (textBindingValue.Value == null)
                    {
                        // An unset binding value is filled with the truncated text. This changes
                        // the binding itself, so later readers of the binding see that text.
                        textBindingValue.Value = value;
                    }

                    try
                    {
                        if (textBindingValue.Value != null)
                        {
                            // Any conversion failure falls back to the truncated string. Examples
                            // are a type name that Type.GetType cannot resolve or text that is not
                            // a number.
                            value = GetDeserializedValue(textBindingValue);
                        }
                    }
                    catch (Exception)
                    {
                        value = labelText;
                    }
                }
            }

            // if we have conversion enabled
            if (ConvertToShape.GetConvert(label))
            {
                // The shape keeps only the ToString text of the converted value in the current
                // culture, not a typed number.
                RectangleShape rectangleShape = new RectangleShape();
                rectangleShape.Text = new FormattedString(value != null ? value.ToString() : string.Empty);

                // As for images, the shape takes the merged region's bounds when there is one, and
                // the region is then unmerged.
                if (excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion != null)
                {
                    rectangleShape.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion.GetBoundsInTwips());
                    excelDocument.LayoutManager.UnmergeRegion();
                }
                else
                {
                    rectangleShape.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.GetBoundsInTwips());
                }

                rectangleShape.Fill = ExcelDocument.GetShapeFill(label.Background);
                rectangleShape.Outline = ExcelDocument.GetShapeOutline(label.BorderThickness, label.BorderColor);
                // The font of the first text run is set only when the section runs this action,
                // right after adding the shape to the worksheet.
                excelDocument.ShapesToAdd.Add(rectangleShape, new Tuple<int, Action>(label.ZIndex, () => SetFont(label, rectangleShape.Text.GetFont(0))));
            }
            else
            {
                // Set the value of the cell.
                if (cell.AssociatedMergedCellsRegion != null)
                {
                    // Value and format go to the merged region, so the whole region shows the
                    // label with one style.
                    cellFormat = cell.AssociatedMergedCellsRegion.CellFormat;
                    cell.AssociatedMergedCellsRegion.Value = value;
                }
                else
                {
                    cell.Value = value;
                }

                // Apply the cell format to this cell(or merged sells region)
                ApplyStyle(excelDocument, label, cellFormat);
                // Wrapping is turned on after styling in every case, so long texts wrap within the
                // cell width.
                cellFormat.WrapText = Excel.ExcelDefaultableBoolean.True;
            }

            return RenderResult.DoNotRender;
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        // Single and Decimal type names both yield a double read with the invariant culture, so
        // "12.5" becomes 12.5 whatever the machine culture. Every other type name goes through
        // Type.GetType and Convert.ChangeType.
        private static object GetDeserializedValue(BindingValue textBindingValue)
        {
            bool isNumeric = false;
            if (BasicTypes.Instance.SingleTypeName.Equals(textBindingValue.Type) || BasicTypes.Instance.DecimalTypeName.Equals(textBindingValue.Type))
            {
                isNumeric = true;
            }

            if (!isNumeric)
            {
                return Convert.ChangeType(textBindingValue.Value, Type.GetType(textBindingValue.Type), CultureInfo.InvariantCulture);
            }

            return Convert.ToDouble(textBindingValue.Value, CultureInfo.InvariantCulture);
        }

        // The fill is applied only for a background with non-zero alpha, so a transparent label
        // keeps the cell's existing fill.
        private static void ApplyStyle(ExcelDocument excelDocument, Label label, Excel.IWorksheetCellFormat cellFormat)
        {
            // Set the font
            SetFont(label, cellFormat.Font);

            // Set the background
            var backgroundWinColor = ExcelDocument.GetWinColor(label.Background);
            if (backgroundWinColor.A > 0)
            {
                cellFormat.FillPatternForegroundColor = backgroundWinColor;
                cellFormat.FillPattern = Excel.FillPatternStyle.Solid;
            }

            // Set the borders
            SetBorders(excelDocument, label, cellFormat);

            // Set the text alignment
            SetHorizontalAlignment(label, cellFormat);
            SetVerticalAlignment(label, cellFormat);
        }

        // Every flag is written explicitly as True or False, so a weight other than Bold clears
        // bold and a style other than Italic clears italic. Height takes the twips value truncated
        // to int, so 150.6 becomes 150.
        private static void SetFont(Label label, Excel.IWorkbookFont font)
        {
            // Set the name of the font
            font.Name = label.FontFamily;

            // Set the size of the font
            font.Height = (int)label.FontSize.InTwips;

            // Set the foreground of the font
            font.Color = ExcelDocument.GetWinColor(label.Foreground);

            // Set the weight of the text
            font.Bold = label.FontWeight == FontWeight.Bold ? Excel.ExcelDefaultableBoolean.True : Excel.ExcelDefaultableBoolean.False;

            // Set the font italic/oblique characteristics
            font.Italic = label.FontStyle == FontStyle.Italic ? Excel.ExcelDefaultableBoolean.True : Excel.ExcelDefaultableBoolean.False;

            // Set the underline option of the font
            font.UnderlineStyle = label.TextDecoration == TextDecoration.Underline ? Excel.FontUnderlineStyle.Single : Excel.FontUnderlineStyle.None;
        }

        // Borders are written outside tables, and inside a table only when both the grid lines and
        // the table border colour are transparent; otherwise the format's borders are left as they
        // are. Each side's style comes from its thickness first, and the colour is then handled by
        // the table or standalone helper.
        private static void SetBorders(ExcelDocument excelDocument, Label label, Excel.IWorksheetCellFormat cellFormat)
        {
            if (!excelDocument.InTable || (excelDocument.IsGridLinesTransparent && excelDocument.IsTableBorderColorTransparent))
            {
                cellFormat.TopBorderStyle = ExcelDocument.GetBorderStyle(label.BorderThickness.Top);
                cellFormat.LeftBorderStyle = ExcelDocument.GetBorderStyle(label.BorderThickness.Left);
                cellFormat.BottomBorderStyle = ExcelDocument.GetBorderStyle(label.BorderThickness.Bottom);
                cellFormat.RightBorderStyle = ExcelDocument.GetBorderStyle(label.BorderThickness.Right);
                var borderWinColor = ExcelDocument.GetWinColor(label.BorderColor);
                bool isBorderTransparent = borderWinColor.A == 0;

                // If borders are visible Only if GridLines are hidden
                if (excelDocument.InTable)
                {
                    SetTableCellBorders(cellFormat, borderWinColor, isBorderTransparent);
                }
                else
                {
                    SetStandaloneLabelBorders(cellFormat, borderWinColor, isBorderTransparent);
                }
            }
        }

        // Inside a table, a transparent colour only skips setting the colours. Sides that got a
        // style keep that style with the format's existing colour.
        private static void SetTableCellBorders(Excel.IWorksheetCellFormat cellFormat, Color borderColor, bool isBorderTransparent)
        {
            if (cellFormat.TopBorderStyle != Excel.CellBorderLineStyle.None && !isBorderTransparent)
            {
                cellFormat.TopBorderColor = borderColor;
            }

            if (cellFormat.LeftBorderStyle != Excel.CellBorderLineStyle.None && !isBorderTransparent)
            {
                cellFormat.LeftBorderColor = borderColor;
            }

            if (cellFormat.BottomBorderStyle != Excel.CellBorderLineStyle.None && !isBorderTransparent)
            {
                cellFormat.BottomBorderColor = borderColor;
            }

            if (cellFormat.RightBorderStyle != Excel.CellBorderLineStyle.None && !isBorderTransparent)
            {
                cellFormat.RightBorderColor = borderColor;
            }
        }

        // Outside a table, a transparent colour turns each styled side back to None, so no border
        // shows. Otherwise every styled side gets the colour.
        private static void SetStandaloneLabelBorders(Excel.IWorksheetCellFormat cellFormat, Color borderColor, bool isBorderTransparent)
        {
            if (cellFormat.TopBorderStyle != Excel.CellBorderLineStyle.None)
            {
                if (isBorderTransparent)
                {
                    cellFormat.TopBorderStyle = Excel.CellBorderLineStyle.None;
                }
                else
                {
                    cellFormat.TopBorderColor = borderColor;
                }
            }

            if (cellFormat.LeftBorderStyle != Excel.CellBorderLineStyle.None)
            {
                if (isBorderTransparent)
                {
                    cellFormat.LeftBorderStyle = Excel.CellBorderLineStyle.None;
                }
                else
                {
                    cellFormat.LeftBorderColor = borderColor;
                }
            }

            if (cellFormat.BottomBorderStyle != Excel.CellBorderLineStyle.None)
            {
                if (isBorderTransparent)
                {
                    cellFormat.BottomBorderStyle = Excel.CellBorderLineStyle.None;
                }
                else
                {
                    cellFormat.BottomBorderColor = borderColor;
                }
            }

            if (cellFormat.RightBorderStyle != Excel.CellBorderLineStyle.None)
            {
                if (isBorderTransparent)
                {
                    cellFormat.RightBorderStyle = Excel.CellBorderLineStyle.None;
                }
                else
                {
                    cellFormat.RightBorderColor = borderColor;
                }
            }
        }

        // Left, Center and Right map directly; any other value leaves the format's current
        // horizontal alignment.
        private static void SetHorizontalAlignment(Label label, Excel.IWorksheetCellFormat cellFormat)
        {
            // Apply horizontal alignment
            switch (label.HorizontalTextAlignment)
            {
                case TextAlign.Left:
                    cellFormat.Alignment = Excel.HorizontalCellAlignment.Left;
                    break;
                case TextAlign.Center:
                    cellFormat.Alignment = Excel.HorizontalCellAlignment.Center;
                    break;
                case TextAlign.Right:
                    cellFormat.Alignment = Excel.HorizontalCellAlignment.Right;
                    break;
                default:
                    break;
            }
        }

        // Top, Center and Bottom map directly; any other value leaves the format's current
        // vertical alignment.
        private static void SetVerticalAlignment(Label label, Excel.IWorksheetCellFormat cellFormat)
        {
            // Apply vertical alignment
            switch (label.VerticalTextAlignment)
            {
                case VerticalAlign.Top:
                    cellFormat.VerticalAlignment = Excel.VerticalCellAlignment.Top;
                    break;
                case VerticalAlign.Center:
                    cellFormat.VerticalAlignment = Excel.VerticalCellAlignment.Center;
                    break;
                case VerticalAlign.Bottom:
                    cellFormat.VerticalAlignment = Excel.VerticalCellAlignment.Bottom;
                    break;
                default:
                    break;
            }
        }
    }
}
