using System;
using System.Linq;
using Synetors.Controls.Charts;
using System.Windows;
using System.Windows.Controls;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Converts values on the axis to and from screen coordinates.
    /// </summary>
    public class SphericalMercatorHorizontalScaler : HorizontalLinearScaler
    {
        #region Members

        // To convert degree as radian as degree * DegreeAsRadian.

        private const double DegreeAsRadian     = Math.PI / 180.0;

        /// <summary>
        /// Holds the axis only to reach its SeriesViewer, which is cast to XamGeographicMap on
        /// every conversion; any other viewer makes those casts throw.
        /// </summary>
        private readonly NumericXAxis   _axis;

        /// <summary>
        /// Longitude bounds of the full Mercator world; ArrangeOverride in GeographicMapImagery
        /// uses them to size the whole-world scale.
        /// </summary>
        public double MaximumValue
        {
            get
            {
                return 180;
            }
        }

        public double MinimumValue
        {
            get
            {
                return -180;
            }
        }

        #endregion // Members


        #region Constructor

        public SphericalMercatorHorizontalScaler( NumericXAxis axis )
        {
            _axis = axis;
        }

        #endregion // Constructor


        #region Base class overrides

        /// <summary>
        /// Initializes the minimum and maximum axis values to be used.
        /// </summary>
        /// <param name="target">The target object that we are using to calculate our range.</param>
        /// <param name="minimumValue">The minimum value we wish to use as the axis minimum.</param>
        /// <param name="maximumValue">The maximum value we wish to use as the axis maximum.</param>
        /// <param name="actualMinimumValue">The axis target's actual minimum value.</param>
        /// <param name="actualMaximumValue">The axis target's actual maximum value.</param>
        public override void CalculateRange( NumericAxisBase target, double minimumValue, double maximumValue, 
            out double actualMinimumValue, out double actualMaximumValue )
        {
            // The requested minimum and maximum are ignored; the range always comes from the
            // target axis itself.
            actualMinimumValue  = target.MinimumValue;
            actualMaximumValue  = target.MaximumValue;
        }

        /// <summary>
        /// Calculates the value in axis units from a value in relative screen units.
        /// </summary>
        /// <param name="scaledValue">A value between 0 and 1 indicating a pixel location.</param>
        /// <param name="windowRect">A normalized (where relevant) rectangle indicating the current window.</param>
        /// <param name="viewportRect">A rectangle indicating the size of the viewport.</param>
        /// <param name="isInverted"><strong>True</strong> if the axis is reversed.</param>
        /// <returns>The unscaled value.</returns>
        public override double GetUnscaledValue( double scaledValue, Rect windowRect, Rect viewportRect, bool isInverted )
        {
            // The scale is read from the map on each call rather than cached, so zooming the map
            // takes effect at once.
            double viewportScale    = ( (XamGeographicMap)_axis.SeriesViewer).ViewportScale;

            // Undoes GetScaledValue step by step in reverse order: remove the centering offset,
            // undo the window transform, then divide by radians per pixel.
            double value            = scaledValue - GetOffset( viewportRect, viewportScale );

            value                   = value * windowRect.Width + windowRect.Left * viewportRect.Width;

            // Example: with ViewportScale 100 and minimum -180, a window value of 100 * π gives
            // 180 degrees + (-180) = 0.
            return value / ( DegreeAsRadian * ( (XamGeographicMap)_axis.SeriesViewer ).ViewportScale ) + ActualMinimumValue;
        }

        /// <summary>
        /// Returns pixels per radian so that the span from min to max fills the viewport width.
        /// Example: width 360 over -180..180 gives 360 / 2π ≈ 57.3. Equal min and max divide by
        /// zero.
        /// </summary>
        internal double GetScalerViewportScale( Rect viewportRect, double min, double max )
        {
            double delta = max - min;

            return viewportRect.Width / ( delta * DegreeAsRadian );
        }

        /// <summary>
        /// Calculates the relative screen position from the given axis value. 
        /// </summary>
        /// <param name="unscaledValue">A value in axis units.</param>
        /// <param name="windowRect">A normalized (where relevant) rectangle indicating the current window.</param>
        /// <param name="viewportRect">A rectangle indicating the current viewport.</param>
        /// <param name="isInverted"><strong>True</strong> if the axis is reversed.</param>
        /// <returns>A pixel location (in terms of axis coordinates).  
        /// Multiple by the viewport to get the actual pixel location.</returns>
        public override double GetScaledValue( double unscaledValue, Rect windowRect, Rect viewportRect, bool isInverted )
        {
            double viewportScale    = ( (XamGeographicMap) _axis.SeriesViewer ).ViewportScale;

            // The offset centers the whole-world width inside the viewport, so horizontal and
            // vertical scaling can share one ViewportScale without stretching.
            double offset           = GetOffset( viewportRect, viewportScale );

            double value            = offset + GetScaledValue( unscaledValue, windowRect, viewportRect, viewportScale );

            return value;
        }

        internal double GetOffset( Rect viewportRect, double viewportScale )
        {
            // Measured with the unit window, so the centering depends on the viewport and the
            // scale only, never on zoom or pan.
            return ( viewportRect.Width - GetScaledValue( ActualMaximumValue, DefaultWindowRect, viewportRect, viewportScale ) ) / 2;
        }

        private double GetScaledValue( double unscaledValue, Rect windowRect, Rect viewportRect, double viewportScale )
        {
            double value    = GetScaledValue( unscaledValue, ActualMinimumValue, viewportScale );

            // Maps world pixels into the window: shift by the window's left edge in pixels, then
            // magnify by 1 / window width.
            value           = ( value - windowRect.Left * viewportRect.Width ) / windowRect.Width;

            return value;
        }

        internal double GetScaledValue( double unscaledValue, double minValue, double viewportScale )
        {
            // Linear in longitude. Example: 90 degrees over a minimum of -180 at scale 100 gives
            // 270 * π/180 * 100 ≈ 471.2.
            double value    = ( unscaledValue - minValue ) * DegreeAsRadian * viewportScale;

            return value;
        }

        private static readonly Rect DefaultWindowRect  = new Rect( 0, 0, 1, 1 );

        #endregion // Base class overrides
    }
}
