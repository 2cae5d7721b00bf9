/*
 * Draws a scatter chart. Each item of the fast items source is placed by its X and Y column values
 * through the two numeric axes, and a pooled marker made from the marker template is shown at some
 * of those points. Property changes arrive in PropertyUpdatedOverride, which re-registers columns,
 * moves the series between axes and re-renders. RenderSeriesOverride then stores the view
 * rectangles, lets the marker manager thin the projected locations to at most 400 and positions
 * the chosen markers. ScatterSeriesView owns the marker pool the manager draws from, and the
 * series holds it only once OnViewCreated has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Synetors.Controls.Charts.Util;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// A series that shows its items as markers, made from <see cref="MarkerTemplate"/>.
    /// </summary>
    public abstract class MarkerSeries : Series
    {
        /// <summary>
        /// These names serve both as the registered property names and as the names handed to
        /// RaisePropertyChanged, so code that switches on a property name sees exactly these
        /// strings.
        /// </summary>
        private const string MarkerTypePropertyName = "MarkerType";
        private const string MarkerTemplatePropertyName = "MarkerTemplate";

        public static readonly DependencyProperty MarkerTypeProperty = DependencyProperty.Register(MarkerTypePropertyName, typeof(MarkerType), typeof(MarkerSeries),
            new PropertyMetadata(MarkerType.None, (sender, e) => ((MarkerSeries)sender).RaisePropertyChanged(MarkerTypePropertyName, e.OldValue, e.NewValue)));

        public MarkerType MarkerType
        {
            get { return (MarkerType)GetValue(MarkerTypeProperty); }
            set { SetValue(MarkerTypeProperty, value); }
        }

        public static readonly DependencyProperty MarkerTemplateProperty = DependencyProperty.Register(MarkerTemplatePropertyName, typeof(DataTemplate), typeof(MarkerSeries),
            new PropertyMetadata(null, (sender, e) => ((MarkerSeries)sender).RaisePropertyChanged(MarkerTemplatePropertyName, e.OldValue, e.NewValue)));

        public DataTemplate MarkerTemplate
        {
            get { return (DataTemplate)GetValue(MarkerTemplateProperty); }
            set { SetValue(MarkerTemplateProperty, value); }
        }
    }

    /// <summary>
    /// Shows a marker at the X and Y values of each item (at most 400, winnowed over the viewport).
    /// </summary>
    public class ScatterSeries : MarkerSeries
    {
        private const string XMemberPathPropertyName = "XMemberPath";
        private const string YMemberPathPropertyName = "YMemberPath";
        private const string XAxisPropertyName = "XAxis";
        private const string YAxisPropertyName = "YAxis";

        private readonly NumericMarkerManager _markerManager;
        private Point[] _locations = new Point[0];
        private Rect _viewportRect;
        private Rect _windowRect;

        public ScatterSeries()
        {
            DefaultStyleKey = typeof(ScatterSeries);
            // The manager reaches the view and the data only through these delegates: a marker for
            // an item from the view's pool, an item by index, the trimming of active markers that
            // were not chosen in this pass, the projected locations, and the indexes of items
            // whose markers are active now, which the manager files as priority items in their
            // grid cells.
            _markerManager = new NumericMarkerManager(
                item => ScatterView.Markers[item],
                i => FastItemsSource[i],
                markers =>
                {
                    // ToList takes a copy, so markers leave the pool after its active keys have
                    // been enumerated rather than during the enumeration.
                    foreach (var key in ScatterView.Markers.ActiveKeys.Where(k => !markers.ContainsKey(k)).ToList())
                        ScatterView.Markers.Remove(key);
                },
                GetLocations,
                () => ScatterView.Markers.ActiveKeys.Select(FastItemsSource.IndexOf).ToArray());
        }

        public static readonly DependencyProperty XMemberPathProperty = Register(XMemberPathPropertyName, typeof(string));

        public string XMemberPath
        {
            get { return (string)GetValue(XMemberPathProperty); }
            set { SetValue(XMemberPathProperty, value); }
        }

        public static readonly DependencyProperty YMemberPathProperty = Register(YMemberPathPropertyName, typeof(string));

        public string YMemberPath
        {
            get { return (string)GetValue(YMemberPathProperty); }
            set { SetValue(YMemberPathProperty, value); }
        }

        public static readonly DependencyProperty XAxisProperty = Register(XAxisPropertyName, typeof(NumericXAxis));

        public NumericXAxis XAxis
        {
            get { return (NumericXAxis)GetValue(XAxisProperty); }
            set { SetValue(XAxisProperty, value); }
        }

        public static readonly DependencyProperty YAxisProperty = Register(YAxisPropertyName, typeof(NumericYAxis));

        public NumericYAxis YAxis
        {
            get { return (NumericYAxis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        protected IFastItemColumn<double> XColumn { get; private set; }

        protected IFastItemColumn<double> YColumn { get; private set; }

        private ScatterSeriesView ScatterView { get; set; }

        /// <summary>
        /// Every property registered through this helper defaults to null and reports each change,
        /// under its own name, to RaisePropertyChanged.
        /// </summary>
        private static DependencyProperty Register(string name, System.Type type)
        {
            return DependencyProperty.Register(name, type, typeof(ScatterSeries),
                new PropertyMetadata(null, (sender, e) => ((ScatterSeries)sender).RaisePropertyChanged(name, e.OldValue, e.NewValue)));
        }

        protected override SeriesView CreateView()
        {
            return new ScatterSeriesView(this);
        }

        protected override void OnViewCreated(SeriesView view)
        {
            base.OnViewCreated(view);
            ScatterView = (ScatterSeriesView)view;
        }

        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
            switch (propertyName)
            {
                case "FastItemsSource":
                    var oldSource = oldValue as FastItemsSource;
                    // Columns are registered with a particular source, so they are released there
                    // before the new source registers fresh ones for the current member paths.
                    if (oldSource != null)
                    {
                        oldSource.DeregisterColumn(XColumn);
                        oldSource.DeregisterColumn(YColumn);
                        XColumn = YColumn = null;
                    }
                    var newSource = newValue as FastItemsSource;
                    if (newSource != null)
                    {
                        XColumn = newSource.RegisterColumn(XMemberPath);
                        YColumn = newSource.RegisterColumn(YMemberPath);
                    }
                    RenderSeries(false);
                    break;

                case XMemberPathPropertyName:
                case YMemberPathPropertyName:
                    // Both columns are registered again even when only one path changed. The axes
                    // then recompute their ranges, because the data they span is different.
                    if (FastItemsSource != null)
                    {
                        FastItemsSource.DeregisterColumn(XColumn);
                        FastItemsSource.DeregisterColumn(YColumn);
                        XColumn = FastItemsSource.RegisterColumn(XMemberPath);
                        YColumn = FastItemsSource.RegisterColumn(YMemberPath);
                        InvalidateAxes();
                    }
                    RenderSeries(false);
                    break;

                case XAxisPropertyName:
                case YAxisPropertyName:
                    var oldAxis = oldValue as Axis;
                    var newAxis = newValue as Axis;
                    if (oldAxis != null)
                        oldAxis.DeregisterSeries(this);
                    if (newAxis != null)
                        newAxis.RegisterSeries(this);
                    // UpdateRange returns true only when the new axis's actual range changed, and
                    // in that case it has already re-rendered every series registered on it,
                    // including this one, which was registered just above. Rendering here is
                    // needed only when it returns false or the axis is null. Deregistering makes
                    // the old axis recompute its range without this series.
                    if (newAxis == null || !newAxis.UpdateRange())
                        RenderSeries(false);
                    break;

                case "MarkerTemplate":
                    // Markers take the template when they are made, so the old ones go.
                    ScatterView.ClearMarkers();
                    RenderSeries(false);
                    break;
            }
        }

        protected override bool ValidateSeries(Rect viewportRect, Rect windowRect)
        {
            return base.ValidateSeries(viewportRect, windowRect)
                && FastItemsSource != null && XColumn != null && YColumn != null
                && XAxis != null && YAxis != null
                && viewportRect.Width > 0 && viewportRect.Height > 0;
        }

        protected override void RenderSeriesOverride(bool animate)
        {
            if (ClearAndAbortIfInvalid())
                return;

            // The rectangles go into fields before winnowing because GetLocations, which
            // WinnowMarkers calls, projects with them. With no marker template the dictionary
            // stays empty, so Render trims away every active marker.
            GetViewInfo(out _viewportRect, out _windowRect);
            var markers = new Dictionary<object, OwnedPoint>();
            if (MarkerTemplate != null)
                _markerManager.WinnowMarkers(markers, 400, _windowRect, _viewportRect, Resolution);
            _markerManager.Render(markers, false);
        }

        private Point[] GetLocations()
        {
            // The array is reused between renders and replaced only when the item count changes;
            // every entry is overwritten on each call.
            if (_locations.Length != FastItemsSource.Count)
                _locations = new Point[FastItemsSource.Count];

            for (int i = 0; i < _locations.Length; i++)
            {
                // Take both axes spanning 0 to 10, the full window (0,0,1,1) and an 800 by 500
                // viewport at the origin. The item (5, 10) maps to x = 800 × 0.5 = 400. Because
                // the vertical scaler flips values that are not inverted, y = 500 × (1 − 1) = 0,
                // the top edge. A NaN value gives a NaN coordinate, which the manager skips.
                _locations[i] = new Point(XAxis.GetScaledValue(XColumn[i], _windowRect, _viewportRect),
                    YAxis.GetScaledValue(YColumn[i], _windowRect, _viewportRect));
            }
            return _locations;
        }

        protected override void ClearRendering(bool wipeClean)
        {
            base.ClearRendering(wipeClean);
            ScatterView.HideMarkers();
        }

        protected override void InvalidateAxes()
        {
            base.InvalidateAxes();
            // RenderAxis recomputes each axis's range from its series, and an axis whose range
            // changes re-renders every series on it.
            if (XAxis != null)
                XAxis.RenderAxis();
            if (YAxis != null)
                YAxis.RenderAxis();
        }

        protected override AxisRange GetRange(Axis axis)
        {
            // This is the range the series asks an axis to cover: the bound column's minimum and
            // maximum. Any other axis gets null, so this series adds nothing to that axis's range.
            if (axis != null && axis == XAxis && XColumn != null)
                return new AxisRange(XColumn.Minimum, XColumn.Maximum);
            if (axis != null && axis == YAxis && YColumn != null)
                return new AxisRange(YColumn.Minimum, YColumn.Maximum);
            return null;
        }

        protected override void DataUpdatedOverride(FastItemsSourceEventAction action, int position, int count, string propertyName)
        {
            base.DataUpdatedOverride(action, position, count, propertyName);
            // The items changed, so their locations and the markers chosen from them are worked
            // out again.
            RenderSeries(false);
        }

        protected override void WindowRectChangedOverride(Rect oldWindowRect, Rect newWindowRect)
        {
            // Locations depend on both rectangles, so any change to the window or the viewport
            // re-projects every item.
            RenderSeries(false);
        }

        protected override void ViewportRectChangedOverride(Rect oldViewportRect, Rect newViewportRect)
        {
            RenderSeries(false);
        }
    }

    /// <summary>
    /// The markers of a scatter series, kept by item on the marker canvas.
    /// </summary>
    internal class ScatterSeriesView : SeriesView
    {
        private readonly ScatterSeries _model;

        public ScatterSeriesView(ScatterSeries model)
            : base(model)
        {
            _model = model;
            Markers = CreateMarkers();
        }

        public HashPool<object, Marker> Markers { get; private set; }

        /// <summary>Hides every marker.</summary>
        public void HideMarkers()
        {
            // The keys are copied first so that nothing is removed from the pool while its active
            // keys are being enumerated.
            foreach (var key in Markers.ActiveKeys.ToList())
                Markers.Remove(key);
        }

        /// <summary>Drops every marker, so that new ones are made (from the current template).</summary>
        public void ClearMarkers()
        {
            // The old markers carry the template they were made with, so they are detached from
            // the canvas and a new pool replaces the old one. Markers made after this read
            // MarkerTemplate anew.
            Markers.DoToAll(marker => marker.Detach());
            Markers = CreateMarkers();
        }

        private HashPool<object, Marker> CreateMarkers()
        {
            return new HashPool<object, Marker>
            {
                Create = () => new Marker { Content = new DataContext { Series = _model }, ContentTemplate = _model.MarkerTemplate },
                Activate = marker =>
                {
                    // A reused marker is still on the canvas, because Disactivate only collapses
                    // it. It is added only when it has no parent, since WPF throws when an element
                    // that already has a parent is added to a panel.
                    marker.Visibility = Visibility.Visible;
                    if (marker.Parent == null)
                        MarkerCanvas.Children.Add(marker);
                },
                Disactivate = marker =>
                {
                    ((DataContext)marker.Content).Item = null;
                    // Clearing Item means a collapsed marker that waits for reuse no longer holds
                    // the item it was showing.
                    marker.Visibility = Visibility.Collapsed;
                },
                Destroy = marker => marker.Detach()
            };
        }
    }
}
