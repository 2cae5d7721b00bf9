/*
 * Base control that places a multi-scale tile image inside a geographic map and keeps the image's
 * viewport in step with the map's world rectangle and the normalized WindowRect. A subclass passes
 * its tile source to the constructor; OnApplyTemplate later finds the MultiScaleImage template
 * part and gives it that source. Changes to WindowRect, GeographicMap and the subclasses' own
 * properties flow through OnPropertyUpdated, which requests a new arrange pass and raises
 * PropertyChanged. ArrangeOverride does the work: it sizes the image, derives a zoom factor and
 * pixel offsets from the map's spherical Mercator axis scalers, and turns them into the image's
 * ViewportOrigin and ViewportWidth.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Base class for a variety of map imagery displayed in the <see cref="XamGeographicMap"/>
    /// </summary>
    [TemplatePart( Name = MultiScaleImageTemplatePartName, Type = typeof( XamMultiScaleImage ) )]
    public abstract class GeographicMapImagery : Control, INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Must match the TemplatePart Name and the element name in the control template, or
        /// OnApplyTemplate finds no image and arrange does nothing.
        /// </summary>
        private const string MultiScaleImageTemplatePartName    = "MultiScaleImage";

        private const string WindowRectPropertyName             = "WindowRect";
        private const string GeographicMapPropertyName          = "GeographicMap";

        #endregion // Constants

        #region Events

        /// <summary>
        /// Occurs when a property has been updated.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="WindowRect"/> property.
        /// </summary>
        public static readonly DependencyProperty WindowRectProperty    = DependencyProperty.Register(
            WindowRectPropertyName,
            typeof( Rect ),
            typeof( GeographicMapImagery ),
            new PropertyMetadata( Rect.Empty, ( sender, e ) =>
            {
                ( sender as GeographicMapImagery ).OnPropertyUpdated( WindowRectPropertyName, e.OldValue, e.NewValue );
            } ) );

        /// <summary>
        /// Identifies the <see cref="GeographicMap"/> property.
        /// </summary>
        public static readonly DependencyProperty GeographicMapProperty = DependencyProperty.Register(
            GeographicMapPropertyName,
            typeof( XamGeographicMap ),
            typeof( GeographicMapImagery ),
            new PropertyMetadata( null, OnGeographicMapChanged ) );

        #endregion // Dependency Properties

        #region Constructors

        protected GeographicMapImagery( XamMultiScaleTileSource tileSource )
        {
            // Keyed on the base type, so every subclass uses the one GeographicMapImagery style
            // rather than needing its own.
            DefaultStyleKey = typeof( GeographicMapImagery );
            Charts.GenericTheme.ApplyDefaultTemplate( this );

            // Stored before any template is applied so OnApplyTemplate can hand it to the image;
            // subclass constructors bind its properties right after this returns.
            TileSource      = tileSource;
        }

        #endregion // Constructors

        #region Overrides
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            MultiScaleImage = GetTemplateChild( MultiScaleImageTemplatePartName ) as XamMultiScaleImage;

            // Without the template part MultiScaleImage stays null and ArrangeOverride returns
            // early, so the control shows nothing.
            if ( MultiScaleImage == null )
                return;

            MultiScaleImage.Source = TileSource;

            UpdateWindowRect();
        }

        /// <summary>
        /// Guarded so WindowRect changes made before the template is applied do nothing;
        /// OnApplyTemplate calls this again once the image exists.
        /// </summary>
        private void UpdateWindowRect()
        {
            if ( MultiScaleImage != null )
            {
                InvalidateArrange();
            }
        }

        /// <summary>
        /// Handles the event a property value has been changed.
        /// </summary>
        /// <param name="propertyName">The name of the property whose value has been updated.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        protected void OnPropertyUpdated( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case WindowRectPropertyName:
                    UpdateWindowRect();
                    break;
                case GeographicMapPropertyName:
                    InvalidateArrange();
                    break;
            }

            if ( PropertyChanged != null )
            {
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

        #endregion // Overrides

        #region Properties

        /// <summary>
        /// Gets or sets the section of the map that is projected on the screen. 
        /// </summary>
        /// <value>A sub-rectangle of the entire world imagery.</value>
        /// <remarks>Values for this rectangle are normalized to values between 0.0 and 1.0 inclusive.</remarks>
        public Rect WindowRect
        {
            get
            {
                return (Rect) GetValue( WindowRectProperty );
            }
            set
            {
                SetValue( WindowRectProperty, value );
            }
        }

        /// <summary>
        /// Gets the geographic map.
        /// </summary>
        /// <value>The geographic map.</value>
        public XamGeographicMap GeographicMap
        {
            get
            {
                return (XamGeographicMap) GetValue( GeographicMapProperty );
            }
            set
            {
                SetValue( GeographicMapProperty, value );
            }
        }

        private static void OnGeographicMapChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (GeographicMapImagery) d ).OnGeographicMapChanged( 
                (XamGeographicMap) e.OldValue,
                (XamGeographicMap) e.NewValue );
        }

        private void OnGeographicMapChanged( 
            XamGeographicMap oldValue, 
            XamGeographicMap newValue)
        {
            OnPropertyUpdated( GeographicMapPropertyName, oldValue, newValue );
        }

        /// <summary>
        /// Set only by OnApplyTemplate and null until then, which ArrangeOverride checks first.
        /// </summary>
        private XamMultiScaleImage MultiScaleImage { get; set; }
        protected XamMultiScaleTileSource TileSource { get; set; }
        #endregion // Properties

        protected override Size ArrangeOverride( Size finalSize )
        {
            // This returns when both world dimensions are non-positive, or before the template
            // gave the multi-scale image.
            if ( MultiScaleImage == null || GeographicMap == null || ( GeographicMap.WorldRect.Width <= 0 && GeographicMap.WorldRect.Height <= 0 ) )
                return finalSize;

            // The image always fills the whole arranged area; zoom and pan are expressed through
            // its viewport, not its size.
            Rect arrangeRect     = new Rect( 0, 0, finalSize.Width, finalSize.Height );

            MultiScaleImage.Arrange( arrangeRect );

            // Fitting result.

            double widthScale   = 1;

            double xOffset      = 0;
            double yOffset      = 0;

            // If only one world dimension is non-positive this block is skipped, and arrange goes
            // on with widthScale 1 and zero offsets.
            if ( GeographicMap.WorldRect.Width > 0 && GeographicMap.WorldRect.Height > 0 )
            {
                var xAxis       = GeographicMap.XAxis;
                var yAxis       = GeographicMap.YAxis;

                var xScaler     = ( SphericalMercatorHorizontalScaler ) xAxis.Scaler;
                var yScaler     = ( SphericalMercatorVerticalScaler ) yAxis.Scaler;

                // Scale that fits each scaler's full range into the area; for x that is width /
                // (360 × π/180), about 127.3 for an 800-pixel width.
                double maxViewportScale = Math.Min( 
                    xScaler.GetScalerViewportScale( arrangeRect, xScaler.MinimumValue, xScaler.MaximumValue ),
                    yScaler.GetScalerViewportScale( arrangeRect, yScaler.MinimumValue, yScaler.MaximumValue ) );

                Rect worldRect  = GeographicMap.WorldRect;

                // Scale that fits only the world rect; an 800-pixel area and a world rect 180
                // degrees wide give about 254.6 from the x scaler.
                double geoScale = Math.Min(
                    xScaler.GetScalerViewportScale( arrangeRect, worldRect.Left, worldRect.Right ),
                    yScaler.GetScalerViewportScale( arrangeRect, worldRect.Top, worldRect.Bottom ) );

                // With those numbers, and the x terms the smaller in each Min, widthScale is 127.3
                // / 254.6 = 0.5, so the viewport width below is halved and the world rect fills
                // the area.
                widthScale       = maxViewportScale / geoScale;

                // Pixel distance from the top of the full latitude range to the world rect's
                // Bottom, at the full-range scale, less the scaler's centering offset scaled by
                // the window width and widthScale; xOffset does the same from the left edge of the
                // longitude range.
                yOffset          = yScaler.GetScaledValue( worldRect.Bottom, yScaler.MaximumValue, maxViewportScale ) - 
                    yScaler.GetOffset( arrangeRect, geoScale ) * WindowRect.Width * widthScale;

                xOffset          = xScaler.GetScaledValue( worldRect.Left, xScaler.MinimumValue, maxViewportScale ) -
                    xScaler.GetOffset( arrangeRect, geoScale ) * WindowRect.Width * widthScale;
            }

            // Viewport calc.

            double aspectRatio  = finalSize.Width / finalSize.Height;

            double viewportWidth, left, top;

            // Picks the limiting dimension; with square tile images an 800×400 area takes this
            // branch, so viewportWidth becomes the aspect ratio 2 and left is multiplied by it
            // while top is not.
            if ( finalSize.Width / TileSource.ImageWidth > finalSize.Height / TileSource.ImageHeight )
            {
                viewportWidth   = aspectRatio;

                left = ( WindowRect.Left * widthScale + xOffset / finalSize.Width ) * viewportWidth;
                top  =  WindowRect.Top * widthScale + yOffset / finalSize.Height;

            }
            else
            {
                viewportWidth   = 1;

                left = WindowRect.Left * widthScale + xOffset / finalSize.Width;
                top = ( WindowRect.Top * widthScale + yOffset / finalSize.Height ) / aspectRatio;
            }

            // A zero width or height can make left or top NaN or infinite; the previous origin is
            // then kept.
            if ( !double.IsNaN( left ) && !double.IsNaN( top ) && !double.IsInfinity( left ) && !double.IsInfinity( top ) )
                MultiScaleImage.ViewportOrigin = new Point( left, top );

            // Set on every pass, even when the origin was skipped; a WindowRect width of 0.5 with
            // widthScale 1 in the second branch gives 0.5.
            MultiScaleImage.ViewportWidth = viewportWidth * WindowRect.Width * widthScale;

            return finalSize;
        }
    }
}
