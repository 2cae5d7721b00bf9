namespace Synetors.Controls.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Synetors.Controls.Reports.Primitives;
    using Synetors.Models.Data;
    using Synetors.Models.Data.Bindings;
    using Synetors.Models.Presentation;
    using Synetors.Reports;
    using Synetors.Reports.Controls;
    using Synetors.Reports.DataMappings;
    using Chart = Synetors.Reports.Instance.Chart;
    using Color = Synetors.Reports.Color;
    using HorizontalLine = Synetors.Reports.Instance.HorizontalLine;
    using Image = Synetors.Reports.Instance.Image;
    using Label = Synetors.Reports.Instance.Label;
    using Page = Synetors.Reports.Instance.Page;
    using ReportItem = Synetors.Reports.Instance.ReportItem;
    using Section = Synetors.Reports.Instance.Section;
    using Table = Synetors.Reports.Instance.Table;
    using Thickness = Synetors.Reports.Thickness;

    /// <summary>
    /// The binding styles by which the viewer renders report pages and items.
    /// </summary>
    internal static class ViewerBindings
    {
        public static readonly DataType DataTypeInstance = new DataType(
            "Synetors.Controls.Reports", "ViewerBindings", DataTypeKind.Bindings, typeof(ViewerBindings));
    }

    /// <summary>
    /// Registers the viewer's mappings: the report values to the WPF values (011's data mappings)
    /// and, under the viewer's binding style, an instance page and its sections and items to the
    /// elements that show them, each on its parent's canvas at its position and with its size.
    /// </summary>
    internal static class RegisterMappings
    {
        private static readonly object _Lock = new object();
        private static bool _Registered;

        public static void RegisterViewerMappings()
        {
            lock (_Lock)
            {
                // Every viewer calls this; the catalogs take each mapping once.
                if (_Registered)
                {
                    return;
                }
                _Registered = true;
            }

            DataConverterCatalog.Register(new ColorMapping());
            DataConverterCatalog.Register(new FontStyleMapping());
            DataConverterCatalog.Register(new FontWeightMapping());
            DataConverterCatalog.Register(new TextDecorationMapping());
            DataConverterCatalog.Register(new HorizontalTextAlignmentMapping());
            DataConverterCatalog.Register(new VerticalTextAlignmentMapping());
            DataConverterCatalog.Register(new DoubleThicknessMapping());

            var bindings = ViewerBindings.DataTypeInstance;
            DataRenderer.RegisterMapping<Page>(bindings, RenderPage);
            DataRenderer.RegisterMapping<Section>(bindings, RenderSection);
            DataRenderer.RegisterMapping<Label>(bindings, RenderLabel);
            DataRenderer.RegisterMapping<Image>(bindings, RenderImage);
            DataRenderer.RegisterMapping<Chart>(bindings, RenderChart);
            DataRenderer.RegisterMapping<Table>(bindings, RenderTable);
            DataRenderer.RegisterMapping<HorizontalLine>(bindings, RenderHorizontalLine);
        }

        // The page: a white sheet of the paper's size with its sections, which the engine places
        // inside the page margins.
        private static UIElement RenderPage(Page page, RenderedObject rendered)
        {
            var canvas = new Canvas { Width = page.WidthInPx, Height = page.HeightInPx, Background = Brushes.White };
            foreach (var section in page.Sections)
            {
                Place(canvas, section, rendered);
            }
            return canvas;
        }

        // A section cuts off what its items draw outside it.
        private static UIElement RenderSection(Section section, RenderedObject rendered)
        {
            var canvas = new ClippingCanvas
            {
                Width = section.WidthInPx,
                Height = section.HeightInPx,
                ClipWidth = section.WidthInPx,
                ClipHeight = section.HeightInPx,
                Background = ToBrush(section.Background)
            };
            foreach (var item in section.Items)
            {
                Place(canvas, item, rendered);
            }
            return canvas;
        }

        private static UIElement RenderLabel(Label label, RenderedObject rendered)
        {
            var control = new LabelControl
            {
                Width = label.WidthInPx,
                Height = label.HeightInPx,
                Text = label.Text,
                Foreground = ToBrush(label.Foreground) ?? Brushes.Black,
                Background = ToBrush(label.Background),
                BorderBrush = ToBrush(label.BorderColor),
                BorderThickness = Convert<Thickness, System.Windows.Thickness>(label.BorderThickness),
                Padding = Convert<Thickness, System.Windows.Thickness>(label.Padding),
                FontStyle = Convert<Synetors.Reports.FontStyle, System.Windows.FontStyle>(label.FontStyle),
                FontWeight = Convert<Synetors.Reports.FontWeight, System.Windows.FontWeight>(label.FontWeight),
                TextDecorations = Convert<Synetors.Reports.TextDecoration, TextDecorationCollection>(label.TextDecoration),
                HorizontalTextAlignment = Convert<TextAlign, TextAlignment>(label.HorizontalTextAlignment),
                VerticalTextAlignment = Convert<VerticalAlign, VerticalAlignment>(label.VerticalTextAlignment),
                ClipRectangle = ClipOf(label),
                IsTabStop = false
            };
            if (!string.IsNullOrEmpty(label.FontFamily))
            {
                control.FontFamily = new FontFamily(label.FontFamily);
            }
            if (label.FontSize.InPixels > 0)
            {
                control.FontSize = label.FontSize.InPixels;
            }
            return control;
        }

        // The image view downloads or decodes the picture itself (ImageRendererControl).
        private static UIElement RenderImage(Image image, RenderedObject rendered)
        {
            return new ImageView
            {
                Width = image.WidthInPx,
                Height = image.HeightInPx,
                Model = image,
                Stretch = image.Sizing == ImageSizing.FitProportional ? Stretch.Uniform : image.Sizing == ImageSizing.Fit ? Stretch.Fill : Stretch.None,
                Background = ToBrush(image.Background),
                BorderBrush = ToBrush(image.BorderColor),
                BorderThickness = Convert<Thickness, System.Windows.Thickness>(image.BorderThickness),
                Padding = Convert<Thickness, System.Windows.Thickness>(image.Padding),
                ClipRectangle = ClipOf(image),
                IsTabStop = false
            };
        }

        // The chart view's template builds the chart through 011's chart adapter.
        private static UIElement RenderChart(Chart chart, RenderedObject rendered)
        {
            return new ChartView { Width = chart.WidthInPx, Height = chart.HeightInPx, Model = chart, ClipRectangle = ClipOf(chart), IsTabStop = false };
        }

        // Each field's item goes into its cell: the field is placed in its record, the record in
        // the table.
        private static UIElement RenderTable(Table table, RenderedObject rendered)
        {
            var control = new CustomTable
            {
                Width = table.WidthInPx,
                Height = table.HeightInPx,
                BorderBrush = ToBrush(table.BorderColor),
                BorderThickness = Convert<Thickness, System.Windows.Thickness>(table.BorderThickness),
                GridLinesThickness = table.GridLinesThickness.InPixels
            };
            control.GridLinesBrush = ToBrush(table.GridLinesColor) ?? control.GridLinesBrush;
            var cellRects = new Collection<Rect>();
            var cells = new List<UIElement>();
            foreach (var record in table.Records)
            {
                foreach (var field in record.Fields)
                {
                    var cell = field.Item == null ? null : rendered.RenderPart(field.Item) as FrameworkElement;
                    if (cell == null)
                    {
                        continue;
                    }
                    cellRects.Add(new Rect(record.PositionXInPx + field.PositionXInPx, record.PositionYInPx + field.PositionYInPx, field.WidthInPx, field.HeightInPx));
                    cells.Add(cell);
                }
            }
            // The table draws once it has as many cells as rectangles.
            control.CellRects = cellRects;
            foreach (var cell in cells)
            {
                control.Children.Add(cell);
            }
            return control;
        }

        private static UIElement RenderHorizontalLine(HorizontalLine line, RenderedObject rendered)
        {
            var control = new Synetors.Reports.Controls.HorizontalLine
            {
                Height = line.HeightInPx,
                ViewerWidth = line.WidthInPx,
                Stroke = ToBrush(line.LineColor) ?? Brushes.Black,
                StrokeThickness = line.LineThickness.InPixels
            };
            // The dashes are in pixels, a dash three line widths long and a gap or dot one wide.
            var width = control.StrokeThickness;
            switch (line.LineStyle)
            {
                case LineStyle.Dash:
                    control.StrokeDashArray = new DoubleCollection { 3 * width, width };
                    break;
                case LineStyle.Dot:
                    control.StrokeDashArray = new DoubleCollection { width, width };
                    break;
                case LineStyle.DashDot:
                    control.StrokeDashArray = new DoubleCollection { 3 * width, width, width, width };
                    break;
                case LineStyle.DashDotDot:
                    control.StrokeDashArray = new DoubleCollection { 3 * width, width, width, width, width, width };
                    break;
            }
            return control;
        }

        // An item's element goes on its parent's canvas at the item's position and in its order;
        // a hidden item is left out.
        private static void Place(Panel canvas, ReportItem item, RenderedObject rendered)
        {
            if (!item.Visible)
            {
                return;
            }
            var element = rendered.RenderPart(item);
            if (element == null)
            {
                return;
            }
            Canvas.SetLeft(element, item.PositionXInPx);
            Canvas.SetTop(element, item.PositionYInPx);
            Panel.SetZIndex(element, item.ZIndex);
            canvas.Children.Add(element);
        }

        // The part of an item that the engine lets it show: the whole item where it set no clip.
        private static Rect ClipOf(ReportItem item)
        {
            return item.ClipW > 0 && item.ClipH > 0
                ? new Rect(item.ClipX, item.ClipY, item.ClipW, item.ClipH)
                : new Rect(0, 0, item.WidthInPx, item.HeightInPx);
        }

        // An empty colour gives no brush, so the element's own look stays.
        private static Brush ToBrush(Color color)
        {
            return string.IsNullOrEmpty(color.Value) ? null : Convert<Color, Brush>(color);
        }

        private static TTo Convert<TFrom, TTo>(TFrom value)
        {
            return DataConverterCatalog.GetConverter<TFrom, TTo>().Convert(value, null);
        }
    }
}
