/*
 * A geographic map control built on SeriesViewer: it pairs Spherical Mercator X and Y axes whose
 * ranges follow WorldRect, shows imagery as background content, and keeps its Series collection
 * joined to it. PropertyUpdatedOverride reacts to the names passed to RaisePropertyChanged. New
 * background imagery is bound to the map's ActualWindowRect, while swapped axes are detached and
 * attached before series re-render. A new WorldRect resets the axis ranges and re-arranges the
 * background. ViewportScale, the smaller of the two scalers' scales for the render size, is
 * refreshed whenever the window rect is recalculated, and XamGeographicMapView shows
 * BackgroundContent in the plot area.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Synetors.Controls.Charts;
using Windows = System.Windows;
using Controls = System.Windows.Controls;
using Media = System.Windows.Media;
using Input = System.Windows.Input;
using Shapes = System.Windows.Shapes;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Class represents a geospatial map.
    /// </summary>
    public class XamGeographicMap : SeriesViewer
    {
        #region Dependency Properties

        /// <summary>
        /// The dependency property for the WorldRect property.
        /// </summary>
        public static readonly DependencyProperty WorldRectProperty = DependencyProperty.Register( WorldRectPropertyName, typeof( Rect ),
            typeof( XamGeographicMap ), new PropertyMetadata( new Rect( new Point( -180 , -85.05112878 ), new Point( 180 , 85.05112878 ) ), OnWorldRectChanged ) );


        #endregion

        #region Class Properties

        /// <summary>
        /// Gets/Sets the world rect for the GeographicMap.
        /// </summary>
        public Rect WorldRect
        {
            // The default rect spans X from -180 to 180 and Y from -85.05112878 to 85.05112878.
            get { return ( Rect )GetValue( WorldRectProperty ); }
            set { SetValue( WorldRectProperty, value ); }
        }

        /// <summary>
        /// Handles when the value of the WorldRect property changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The Event arguments containing the old and new value of the WorldRect property.</param>
        private static void OnWorldRectChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( XamGeographicMap )d ).OnWorldRectChanged( ( Rect )e.OldValue, ( Rect )e.NewValue );
        }

        /// <summary>
        /// Handles when the value of the WorldRect property Changed
        /// </summary>
        /// <param name="oldValue">The old value of the WorldRect property.</param>
        /// <param name="newValue">The new value of the WorldRect property.</param>
        private void OnWorldRectChanged( Rect oldValue, Rect newValue )
        {
            // Routing the change through RaisePropertyChanged lets PropertyUpdatedOverride reset
            // the axis ranges under its WorldRectPropertyName case.
            this.RaisePropertyChanged( WorldRectPropertyName , oldValue , newValue );
        }

        /// <summary>
        /// Gets/Sets the background content for the GeographicMap.
        /// </summary>
        public UIElement BackgroundContent
        {
            get { return _backgroundContent; }
            set
            {
                // Reference comparison; assigning the same element again does nothing.
                if ( value != this.BackgroundContent )
                {
                    var oldValue = this.BackgroundContent;
                    _backgroundContent = value;
                    this.RaisePropertyChanged(BackgroundContentPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the x-axis of the GeographicMap.
        /// </summary>
        public NumericXAxis XAxis
        {
            get { return _xAxis; }
            set
            {
                if ( value != this.XAxis )
                {
                    // The old axis travels with the notification so PropertyUpdatedOverride can
                    // detach it.
                    NumericXAxis oldValue = this.XAxis;
                    _xAxis = value;
                    this.RaisePropertyChanged(XAxisPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the y-axis of the GeographicMap.
        /// </summary>
        public NumericYAxis YAxis
        {
            get { return _yAxis; }
            set
            {
                if ( value != this.YAxis )
                {
                    NumericYAxis oldValue = this.YAxis;
                    _yAxis = value;
                    this.RaisePropertyChanged(YAxisPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the series shown over the map imagery, in order; each is joined to the map as its
        /// viewer, with its index.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Series> Series
        {
            get;
            private set;
        }

        internal XamGeographicMapView XamGeographicMapView
        {
            get;
            set;
        }

        /// <summary>
        /// Set only by UpdateViewportScale, it keeps its previous value, 0 at first, until the map
        /// has both axes and a non-zero render size.
        /// </summary>
        internal double ViewportScale
        {
            get;
            set;
        }
        #endregion

        #region Class Fields

        private const string WorldRectPropertyName = "WorldRect";
        internal const string BackgroundContentPropertyName = "BackgroundContent";
        internal const string XAxisPropertyName = "XAxis";
        internal const string YAxisPropertyName = "YAxis";

        private System.Windows.UIElement _backgroundContent;
        private NumericXAxis _xAxis;
        private NumericYAxis _yAxis;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor initializes an instance of GeographicMap.
        /// </summary>
        public XamGeographicMap( )
        {
            this.DefaultStyleKey = typeof( XamGeographicMap );
            Charts.GenericTheme.ApplyDefaultTemplate( this );
            // Series is created before the axes are assigned, because the axis cases of
            // PropertyUpdatedOverride re-render every series in it.
            this.Series = new System.Collections.ObjectModel.ObservableCollection<Series>( );
            this.Series.CollectionChanged += OnSeriesChanged;
            // Assigning BackgroundContent lets PropertyUpdatedOverride bind this imagery to the
            // map.
            this.BackgroundContent = new OpenStreetMapImagery( );

            // Each axis gets a Spherical Mercator scaler right after assignment;
            // UpdateViewportScale casts to these exact scaler types.
            NumericXAxis xAxes = new NumericXAxis( );
            xAxes.SeriesViewer = this;
            this.XAxis = xAxes;

            ( ( StraightNumericAxisBase )this.XAxis ).Scaler = new SphericalMercatorHorizontalScaler( XAxis );

            NumericYAxis yAxes = new NumericYAxis( );
            yAxes.SeriesViewer = this;
            this.YAxis = yAxes;

            ( ( StraightNumericAxisBase )this.YAxis ).Scaler = new SphericalMercatorVerticalScaler( YAxis );

            // Runs last so that both axes exist to receive WorldRect's bounds.
            UpdateAxisRange( );
        }

        /// <summary>
        /// Gives the base a map-specific view, which OnViewCreated then stores.
        /// </summary>
        protected override SeriesViewerView CreateView( )
        {
            return new XamGeographicMapView( this );
        }

        /// <summary>
        /// The cast matches the view type CreateView returns.
        /// </summary>
        protected override void OnViewCreated( SeriesViewerView view )
        {
            this.XamGeographicMapView = ( XamGeographicMapView )view;
        }
        #endregion

        #region Public Methods
        public override void OnApplyTemplate( )
        {
            base.OnApplyTemplate( );
        }
        #endregion

        #region Overrides
        protected override void PropertyUpdatedOverride( object sender, string propertyName, object oldValue, object newValue )
        {
            base.PropertyUpdatedOverride( sender, propertyName, oldValue, newValue );

            switch ( propertyName )
            {
                case BackgroundContentPropertyName:
                    // Content that is not GeographicMapImagery leaves BackgroundImagery null and
                    // skips the binding, yet the view still displays it.
                    this.BackgroundImagery = this.BackgroundContent as GeographicMapImagery;
                    if(this.BackgroundImagery != null)
                    {
                        // The imagery's WindowRect follows this map's ActualWindowRect, so the
                        // imagery tracks the visible window.
                        this.BackgroundImagery.SetBinding( GeographicMapImagery.WindowRectProperty , new System.Windows.Data.Binding( "ActualWindowRect" ) { Source = this } );
                        this.BackgroundImagery.GeographicMap = this;
                    }
                    break;

                case YAxisPropertyName:
                case XAxisPropertyName:
                    // The old axis is released and the new one attached. Both helpers skip null,
                    // so an axis can be cleared.
                    UnInitializeAxis( ( Synetors.Controls.Charts.Axis )oldValue );
                    InitializeAxis( ( Synetors.Controls.Charts.Axis )newValue );
                    RenderSeries( );
                    break;

                case WorldRectPropertyName:
                    UpdateAxisRange( );
                    // Forces a new arrange pass of the background for the new bounds.
                    this.BackgroundContent.InvalidateArrange( );
                    break;
            }
        }
        #endregion

        #region Internal/Private Methods
        GeographicMapImagery BackgroundImagery
        {
            get;
            set;
        }

        /// <summary>
        /// Refreshes ViewportScale as a side effect, then returns WindowRect unchanged as the
        /// actual window rect.
        /// </summary>
        protected override Windows.Rect CalculateActualWindowRect( )
        {
            UpdateViewportScale( );
            return this.WindowRect;
        }

        /// <summary>
        /// Every call returns a new brush and ignores index, so all series share red markers with
        /// white outlines.
        /// </summary>
        protected override System.Windows.Media.Brush GetMarkerBrushByIndex( int index )
        {
            return new SolidColorBrush( Colors.Red );
        }

        protected override System.Windows.Media.Brush GetMarkerOutlineByIndex( int index )
        {
            return new SolidColorBrush( Colors.White );
        }

        protected override System.Windows.Media.Brush GetBrushByIndex( int index )
        {
            // An alpha of 50 out of 255 makes the gray fill about 20 percent opaque.
            return new SolidColorBrush( Color.FromArgb( 50 , 50 , 50 , 50 ) );
        }

        protected override System.Windows.Media.Brush GetOutlineByIndex( int index )
        {
            return new SolidColorBrush( Colors.White );
        }

        private void UpdateViewportScale()
        {
            // Before layout RenderSize is zero, and without axes there are no scalers, so in these
            // cases the scale is left as it was.
            if(this.XAxis == null || this.YAxis == null || this.RenderSize.Width == 0 || this.RenderSize.Height == 0)
            {
                return;
            }

            // These casts require the scalers set in the constructor; an axis with another scaler
            // makes them throw InvalidCastException.
            var xScaler = ( SphericalMercatorHorizontalScaler )XAxis.Scaler;
            var yScaler = ( SphericalMercatorVerticalScaler )YAxis.Scaler;

            var renderRect = new System.Windows.Rect( 0 , 0 , this.RenderSize.Width, this.RenderSize.Height );

            double xScale = xScaler.GetScalerViewportScale( renderRect,
                this.WorldRect.Left , this.WorldRect.Right );
            double yScale = yScaler.GetScalerViewportScale( renderRect,
                this.WorldRect.Top , this.WorldRect.Bottom);

            // The smaller of the two scales is kept; for example, scales of 2 and 1.5 give 1.5.
            var scale = MathUtil.Min( xScale , yScale);
            ViewportScale = scale;
        }

        private void UpdateAxisRange()
        {
            UpdateViewportScale();

            if(this.XAxis != null)
            {
                this.XAxis.MinimumValue = this.WorldRect.Left;
                this.XAxis.MaximumValue = this.WorldRect.Right;
            }
            
            // In a Rect, Top is the smaller Y, so with the default rect YAxis runs from
            // -85.05112878 to 85.05112878.
            if(this.YAxis != null)
            {
                this.YAxis.MinimumValue = this.WorldRect.Top;
                this.YAxis.MaximumValue = this.WorldRect.Bottom;
            }
        }

        private void InitializeAxis(Axis axis)
        {
            if(axis != null)
            {
                axis.SeriesViewer = this;
            }
        }

        private void UnInitializeAxis(Axis axis)
        {
            if(axis != null)
            {
                axis.SeriesViewer = null;
            }
        }

        /// <summary>
        /// Called after an axis swap; every series in the collection is re-rendered in order.
        /// </summary>
        private void RenderSeries()
        {
            foreach ( var series in this.Series )
            {
                series.RenderSeries( false );
            }
        }

        private void OnSeriesChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            if ( e.OldItems != null )
            {
                foreach ( Series series in e.OldItems )
                {
                    series.SeriesViewer = null;
                }
            }

            // After any change every series is re-indexed from 0 in collection order, with removed
            // ones detached first. For example, removing the second of three makes the former
            // third index 1.
            for ( int i = 0; i < this.Series.Count; i++ )
            {
                this.Series[ i ].SeriesViewer = this;
                this.Series[ i ].Index = i;
            }
        }

        #endregion
    }

    public class XamGeographicMapView : SeriesViewerView
    {
        public XamGeographicMapView( XamGeographicMap model )
            : base( model )
        { 
        }

        public override void OnTemplateProvided( )
        {
            base.OnTemplateProvided( );

            // The plot-area background shows whatever BackgroundContent holds, through a binding
            // to the model rather than a one-time copy.
            this.PlotAreaBackgroundPresenter.SetBinding( System.Windows.Controls.ContentPresenter.ContentProperty , new System.Windows.Data.Binding( "BackgroundContent" ) { Source = this.Model } );
        }
    }
}
