/*
 * Places a marker on each shape item at the centre of the bounding box of its first point list.
 * Each render copies the axes, their inverted flags, the source and the shape column into a
 * ShapeAxisInfoCache. Then, only when MarkerTemplate is set, a NumericMarkerManager winnows and
 * renders the markers. The manager works through lambdas set in the constructor: marker lookup,
 * item data, locations, active indexes and removal of markers no longer kept. The locations lambda
 * reads the viewportRect and windowRect fields filled in RenderSeriesOverride, so it relies on
 * running inside a render.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Synetors.Controls.Charts
{
    public class ShapeSeries : ShapeSeriesBase
    {
        #region Members and Constants
        private NumericMarkerManager markerManager = null;

        internal const string MarkerTemplatePropertyName = "MarkerTemplate";

        /// <summary>
        /// Buffers that are reused between renders and reallocated only when the needed length
        /// changes.
        /// </summary>
        private Point[] Locations;
        private int[] Indexes;
        /// <summary>
        /// Filled by GetViewInfo at the start of each render and read later by the getLocations
        /// lambda.
        /// </summary>
        private Rect viewportRect;
        private Rect windowRect;
        #endregion

        #region Constructor
        public ShapeSeries()
        {
            this.DefaultStyleKey = typeof(ShapeSeries);
            this.markerManager = new NumericMarkerManager(
                getMarker: o => ShapeView.Markers[o],
                getData: i => this.AxisInfoCache.FastItemsSource[i],
                trimUntouchedMarkers:
                list =>
                {
                    // Keys are gathered first and removed in a second loop, so Markers is not
                    // changed while its ActiveKeys are being enumerated.
                    List<object> keysToRemove = new List<object>();
                    foreach (object key in this.ShapeView.Markers.ActiveKeys)
                    {
                        // A marker survives only if the winnowed list still contains its key.
                        if (!list.ContainsKey(key))
                            keysToRemove.Add(key);
                    }

                    foreach (object key in keysToRemove)
                    {
                        this.ShapeView.Markers.Remove(key);
                    }
                },
                getLocations:
                () =>
                {
                    if (this.Locations == null || this.Locations.Length != this.AxisInfoCache.FastItemsSource.Count)
                        this.Locations = new Point[this.AxisInfoCache.FastItemsSource.Count];

                    // Viewport edges are converted back to data values. Bottom gives the minimum Y
                    // because screen Y grows downward. On an inverted axis the pair is swapped, so
                    // an X axis whose left edge maps to 100 and right edge to 0 ends with winMinX
                    // 0 and winMaxX 100.
                    double winMinX = this.AxisInfoCache.XAxis.GetUnscaledValue(this.viewportRect.Left, this.windowRect, this.viewportRect);
                    double winMaxX = this.AxisInfoCache.XAxis.GetUnscaledValue(this.viewportRect.Right, this.windowRect, this.viewportRect);
                    double winMinY = this.AxisInfoCache.YAxis.GetUnscaledValue(this.viewportRect.Bottom, this.windowRect, this.viewportRect);
                    double winMaxY = this.AxisInfoCache.YAxis.GetUnscaledValue(this.viewportRect.Top, this.windowRect, this.viewportRect);
                    double temp;

                    if (this.AxisInfoCache.XAxisIsInverted)
                    {
                        temp = winMinX;
                        winMinX = winMaxX;
                        winMaxX = temp;
                    }
                    if (this.AxisInfoCache.YAxisIsInverted)
                    {
                        temp = winMinY;
                        winMinY = winMaxY;
                        winMaxY = temp;
                    }


                    var axisInfo = this.AxisInfoCache;
                    var xAxis = axisInfo.XAxis;
                    var yAxis = axisInfo.YAxis;
                    // Remember the rectangle is gotten upside down
                    for (int i = 0; i < this.AxisInfoCache.FastItemsSource.Count; i++)
                    {
                        double x = 0, y = 0;
                        // When the entry is not a List<List<Point>> or is empty, x and y stay 0,
                        // and the item is placed or hidden according to whether (0,0) is in view.
                        List<List<Point>> shpPts = this.AxisInfoCache.ShapeColumn[i] as List<List<Point>>;

                        if (shpPts != null && shpPts.Count > 0)
                        {
                            // Only the first point list of a shape decides where its marker goes.
                            Rect bounds = PointCollectionUtil.GetBounds(shpPts[0]);
                            Point center = bounds.GetCenter();
                            x = center.X;
                            y = center.Y;
                        }

                        
                        // Bounds are inclusive; items outside get NaN coordinates.
                        if (x >= winMinX && x <= winMaxX &&
                            y >= winMinY && y <= winMaxY)
                        {
                            this.Locations[i].X = xAxis.GetScaledValue(x, this.windowRect, this.viewportRect);
                            this.Locations[i].Y = yAxis.GetScaledValue(y, this.windowRect, this.viewportRect);
                        }
                        else
                        {
                            this.Locations[i].X = double.NaN;
                            this.Locations[i].Y = double.NaN;
                        }
                    }

                    return this.Locations;
                },
                getIndexes:
                () =>
                {
                    // One slot per active marker, filled in ActiveKeys order with each key's item
                    // index in the source.
                    if (this.Indexes == null || this.Indexes.Length != this.ShapeView.Markers.ActiveCount)
                        this.Indexes = new int[this.ShapeView.Markers.ActiveCount];
                    int i = 0;
                    FastItemsSource source = this.FastItemsSource;
                    foreach (var key in this.ShapeView.Markers.ActiveKeys)
                    {
                        Indexes[i] = source.IndexOf(key);
                        i++;
                    }

                    return this.Indexes;
                });
        }
        #endregion

        #region Private Methods
        private bool ShouldDisplayMarkers()
        {
            return this.MarkerTemplate != null;
        }

        #endregion
        
        /// <summary>
        /// Renders the markers of the series.
        /// </summary>
        protected override void RenderSeriesOverride(bool animate)
        {
            if (ClearAndAbortIfInvalid())
            {
                return;
            }
            
            this.GetViewInfo(out this.viewportRect, out this.windowRect);

            // A viewport under one pixel wide or high returns before the cache, the markers and
            // the base render.
            if (this.viewportRect.Width < 1 || this.viewportRect.Height < 1)
                return;

            // Rebuilt on every render, so the lambdas see the axes and inversion flags as they are
            // at this render.
            this.AxisInfoCache = new ShapeAxisInfoCache
            {
                XAxis = this.XAxis,
                YAxis = this.YAxis,
                XAxisIsInverted = this.XAxis.IsInverted,
                YAxisIsInverted = this.YAxis.IsInverted,
                FastItemsSource = this.FastItemsSource,
                ShapeColumn = this.ShapeColumn
            };

            if (this.ShouldDisplayMarkers())
            {
                // Set up marker locations, then winnow
                Dictionary<object, OwnedPoint> mapping = new Dictionary<object, OwnedPoint>();
                this.markerManager.WinnowMarkers(mapping, 400, this.windowRect, this.viewportRect, this.Resolution);
                this.markerManager.Render(mapping, false);
            }

            // The base render runs after the markers have been placed.
            base.RenderSeriesOverride(animate);
        }
        
        protected override SeriesView CreateView()
        {
            return new ShapeSeriesView(this);
        }

        protected override void OnViewCreated(SeriesView view)
        {
            base.OnViewCreated(view);

            // A direct cast, which throws if the view is some other type; CreateView supplies a
            // ShapeSeriesView.
            this.ShapeView = (ShapeSeriesView)view;
        }

        #region Properties
        internal ShapeSeriesView ShapeView { get; set; }
        internal ShapeAxisInfoCache AxisInfoCache { get; set; }
        #endregion

        #region Public Dependency Properties
        /// <summary>
        /// The change callback forwards old and new templates through RaisePropertyChanged under
        /// MarkerTemplatePropertyName.
        /// </summary>
        public static readonly DependencyProperty MarkerTemplateProperty =
            DependencyProperty.Register(MarkerTemplatePropertyName, typeof(DataTemplate), typeof(ShapeSeries),
                new PropertyMetadata(null, (sender, e) => (sender as ShapeSeries).RaisePropertyChanged(MarkerTemplatePropertyName, e.OldValue, e.NewValue)));
        /// <summary>
        /// Gets/sets the marker template to display for the series
        /// </summary>
        public DataTemplate MarkerTemplate
        {
            get
            {
                return (DataTemplate)GetValue(MarkerTemplateProperty);
            }
            set
            {
                this.SetValue(MarkerTemplateProperty, value);
            }
        }
        #endregion
    }

    /// <summary>
    /// A plain holder for values captured at render time, which the marker lambdas read back.
    /// </summary>
    internal class ShapeAxisInfoCache
    {
        #region Constructors
        public ShapeAxisInfoCache()
        {
        }

        #endregion

        #region Public Properties
        #region XAxis
        public NumericXAxis XAxis
        {
            get;
            set;
        }
        #endregion

        #region YAxis
        public NumericYAxis YAxis
        {
            get;
            set;
        }
        #endregion

        #region XAxisIsInverted
        public bool XAxisIsInverted
        {
            get;
            set;
        }
        #endregion

        #region YAxisIsInverted
        public bool YAxisIsInverted
        {
            get;
            set;
        }
        #endregion

        #region FastItemsSource
        public FastItemsSource FastItemsSource { get; set; }
        #endregion

        #region ShapeColumn
        public Synetors.IFastItemColumn<object> ShapeColumn { get; set; }
        #endregion
        #endregion
    }
}
