// Stand-ins for the suite maker's chart control as the report core's chart adapter (011
// Controls/ChartAdapterViewer.cs and its DataMappings) builds it: the chart (XamDataChart) with
// its axes, category and financial series and legend, inside a docking panel (XamDock). They hold
// what the adapter sets; XamDataChart joins its axes and series to itself (viewer and series index)
// and shows its series over its whole area, and XamDock lays out its children by dock edge. They draw no axes or category series: that is
// the maker's whole chart control, which no folder holds. The members that only the adapter sets
// on the chart core's Series, Axis and NumericAxisBase are their parts here.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Synetors.Controls.Charts
{
    public class XamDataChart : SeriesViewer
    {
        // The series are shown one over the other in the chart's whole area.
        private readonly Grid _plotArea = new Grid();

        public XamDataChart()
        {
            AddVisualChild(_plotArea);
            Axes = new ObservableCollection<Axis>();
            Series = new ObservableCollection<Series>();
            Axes.CollectionChanged += (sender, e) => { foreach (var axis in Axes) axis.SeriesViewer = this; };
            Series.CollectionChanged += OnSeriesChanged;
        }

        public ObservableCollection<Axis> Axes { get; private set; }

        public ObservableCollection<Series> Series { get; private set; }

        /// <summary>
        /// The legend is only held in this stub: nothing here adds an entry for each series to it,
        /// unlike the real chart, which lists its series in the legend it is given.
        /// </summary>
        public Legend Legend { get; set; }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _plotArea;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _plotArea.Measure(constraint);
            return _plotArea.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _plotArea.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Series series in e.OldItems)
                    series.SeriesViewer = null;
            }

            _plotArea.Children.Clear();
            for (int i = 0; i < Series.Count; i++)
            {
                Series[i].SeriesViewer = this;
                Series[i].Index = i;
                _plotArea.Children.Add(Series[i]);
            }
        }
    }

    public partial class Series
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Series));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    public partial class Axis
    {
        /// <summary>
        /// These axis settings are plain stored properties in this stub, so changing one redraws
        /// nothing and no binding or style can set them; in the real chart they are dependency
        /// properties that the axis draws from.
        /// </summary>
        public object CrossingValue { get; set; }

        public double Interval { get; set; }

        public Brush MajorStroke { get; set; }

        public double MajorStrokeThickness { get; set; }

        public Brush MinorStroke { get; set; }

        public double MinorStrokeThickness { get; set; }

        public Brush Strip { get; set; }

        public AxisLabelSettings LabelSettings { get; set; }
    }

    public partial class NumericAxisBase
    {
        public bool IsLogarithmic { get; set; }

        public int LogarithmBase { get; set; }
    }

    public abstract class CategoryAxisBase : Axis
    {
        public IEnumerable ItemsSource { get; set; }

        public object Label { get; set; }
    }

    public class CategoryXAxis : CategoryAxisBase
    {
    }

    public class CategoryDateTimeXAxis : CategoryAxisBase
    {
        public string DateTimeMemberPath { get; set; }
    }

    public class AxisLabelSettings
    {
        public double Angle { get; set; }

        public double Extent { get; set; }

        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }

        public FontStyle FontStyle { get; set; }

        public FontWeight FontWeight { get; set; }

        public Brush Foreground { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public AxisLabelsLocation Location { get; set; }

        public double Opacity { get; set; }

        public Brush OpacityMask { get; set; }

        public Thickness Padding { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public TextDecorationCollection TextDecorations { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public Visibility Visibility { get; set; }
    }

    public enum AxisLabelsLocation
    {
        OutsideTop,
        OutsideBottom,
        OutsideLeft,
        OutsideRight,
        InsideTop,
        InsideBottom,
        InsideLeft,
        InsideRight
    }

    public class AreaSeries : Series
    {
        public CategoryAxisBase XAxis { get; set; }

        public NumericYAxis YAxis { get; set; }

        public string ValueMemberPath { get; set; }
    }

    public class LineSeries : Series
    {
        public CategoryAxisBase XAxis { get; set; }

        public NumericYAxis YAxis { get; set; }

        public string ValueMemberPath { get; set; }

        public MarkerType MarkerType { get; set; }
    }

    public class ColumnSeries : Series
    {
        public CategoryAxisBase XAxis { get; set; }

        public NumericYAxis YAxis { get; set; }

        public string ValueMemberPath { get; set; }
    }

    public class FinancialPriceSeries : Series
    {
        public CategoryAxisBase XAxis { get; set; }

        public NumericYAxis YAxis { get; set; }

        public string OpenMemberPath { get; set; }

        public string HighMemberPath { get; set; }

        public string LowMemberPath { get; set; }

        public string CloseMemberPath { get; set; }

        public PriceDisplayType DisplayType { get; set; }

        public Brush NegativeBrush { get; set; }
    }

    public enum PriceDisplayType
    {
        Candlestick,
        OHLC
    }

    public class Legend : ContentControl
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Legend),
            new PropertyMetadata(Orientation.Vertical));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}

namespace Synetors.Controls
{
    public enum DockEdge
    {
        Center,
        Left,
        Top,
        Right,
        Bottom,
        InsideLeft,
        InsideTop,
        InsideRight,
        InsideBottom
    }

    /// <summary>
    /// Docks its children: Left, Top, Right and Bottom ones in turn along the edges of the space
    /// left, Center ones over the rest, and Inside ones along the edges of that rest, over it.
    /// </summary>
    public class XamDock : Panel
    {
        public static readonly DependencyProperty EdgeProperty = DependencyProperty.RegisterAttached("Edge", typeof(DockEdge), typeof(XamDock),
            new FrameworkPropertyMetadata(DockEdge.Center, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static readonly DependencyProperty HorizontalDockAlignmentProperty = DependencyProperty.RegisterAttached("HorizontalDockAlignment", typeof(HorizontalAlignment), typeof(XamDock),
            new FrameworkPropertyMetadata(HorizontalAlignment.Stretch, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static readonly DependencyProperty VerticalDockAlignmentProperty = DependencyProperty.RegisterAttached("VerticalDockAlignment", typeof(VerticalAlignment), typeof(XamDock),
            new FrameworkPropertyMetadata(VerticalAlignment.Stretch, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static DockEdge GetEdge(UIElement element)
        {
            return (DockEdge)element.GetValue(EdgeProperty);
        }

        public static void SetEdge(UIElement element, DockEdge value)
        {
            element.SetValue(EdgeProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                width = System.Math.Max(width, child.DesiredSize.Width);
                height = System.Math.Max(height, child.DesiredSize.Height);
            }

            return new Size(double.IsInfinity(availableSize.Width) ? width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var rest = new Rect(finalSize);
            foreach (UIElement child in InternalChildren)
            {
                var size = child.DesiredSize;
                switch (GetEdge(child))
                {
                    case DockEdge.Left:
                        child.Arrange(new Rect(rest.Left, rest.Top, size.Width, rest.Height));
                        rest = Shrink(rest, size.Width, 0, 0, 0);
                        break;
                    case DockEdge.Top:
                        child.Arrange(new Rect(rest.Left, rest.Top, rest.Width, size.Height));
                        rest = Shrink(rest, 0, size.Height, 0, 0);
                        break;
                    case DockEdge.Right:
                        child.Arrange(new Rect(System.Math.Max(rest.Left, rest.Right - size.Width), rest.Top, size.Width, rest.Height));
                        rest = Shrink(rest, 0, 0, size.Width, 0);
                        break;
                    case DockEdge.Bottom:
                        child.Arrange(new Rect(rest.Left, System.Math.Max(rest.Top, rest.Bottom - size.Height), rest.Width, size.Height));
                        rest = Shrink(rest, 0, 0, 0, size.Height);
                        break;
                }
            }

            foreach (UIElement child in InternalChildren)
            {
                var size = child.DesiredSize;
                var width = System.Math.Min(size.Width, rest.Width);
                var height = System.Math.Min(size.Height, rest.Height);
                switch (GetEdge(child))
                {
                    case DockEdge.Center:
                        var horizontal = (HorizontalAlignment)child.GetValue(HorizontalDockAlignmentProperty);
                        var vertical = (VerticalAlignment)child.GetValue(VerticalDockAlignmentProperty);
                        var w = horizontal == HorizontalAlignment.Stretch ? rest.Width : width;
                        var h = vertical == VerticalAlignment.Stretch ? rest.Height : height;
                        child.Arrange(new Rect(rest.Left + (rest.Width - w) / 2, rest.Top + (rest.Height - h) / 2, w, h));
                        break;
                    case DockEdge.InsideLeft:
                        child.Arrange(new Rect(rest.Left, rest.Top, width, rest.Height));
                        break;
                    case DockEdge.InsideTop:
                        child.Arrange(new Rect(rest.Left, rest.Top, rest.Width, height));
                        break;
                    case DockEdge.InsideRight:
                        child.Arrange(new Rect(rest.Right - width, rest.Top, width, rest.Height));
                        break;
                    case DockEdge.InsideBottom:
                        child.Arrange(new Rect(rest.Left, rest.Bottom - height, rest.Width, height));
                        break;
                }
            }

            return finalSize;
        }

        private static Rect Shrink(Rect rect, double left, double top, double right, double bottom)
        {
            return new Rect(rect.Left + left, rect.Top + top,
                System.Math.Max(0, rect.Width - left - right), System.Math.Max(0, rect.Height - top - bottom));
        }
    }
}
