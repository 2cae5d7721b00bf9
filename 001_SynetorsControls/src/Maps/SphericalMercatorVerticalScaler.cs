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
    public class SphericalMercatorVerticalScaler : VerticalLinearScaler
    {
        #region Members

        // To convert degree as radian as degree * DegreeAsRadian.

        private const double DegreeAsRadian = Math.PI / 180.0;

        /// <summary>
        /// Only used to reach the map's ViewportScale; the SeriesViewer must be a XamGeographicMap.
        /// </summary>
        private readonly NumericYAxis _axis;

        public double MaximumValue
        {
            get
            {
                // The latitude at which spherical Mercator makes the world square; beyond it the
                // projection grows without bound, so every latitude is clamped here.
                return 85.05112878;
            }
        }

        public double MinimumValue
        {
            get
            {
                return -85.05112878;
            }
        }

        #endregion // Members


        #region Constructor

        public SphericalMercatorVerticalScaler( NumericYAxis axis )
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
            // Clamped because the Mercator projection of ±90 degrees is infinite.
            actualMinimumValue      = Clamp( target.MinimumValue );
            actualMaximumValue      = Clamp( target.MaximumValue );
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
            double viewportScale    = ( (XamGeographicMap) _axis.SeriesViewer ).ViewportScale;

            double value            = scaledValue - GetOffset( viewportRect, viewportScale );

            // The vertical window offset uses Top, but the scale divides by windowRect.Width in
            // both directions, so one zoom factor applies to both axes.
            value                   = value * windowRect.Width + windowRect.Top * viewportRect.Height;

            // Projected values are measured down from the top (ActualMaximumValue), so subtracting
            // turns screen distance back into Mercator y.
            value                   = GetProjectedValue( ActualMaximumValue ) - value / viewportScale;

            // Inverse of GetProjectedValue: with y = 0.5·ln((1+s)/(1−s)), e^(2y) = (1+s)/(1−s), so
            // s = (e^(2y)−1)/(e^(2y)+1), and asin(s) gives the latitude.
            value                   = Math.Exp( 2 * value );

            return Math.Asin( ( value - 1 ) / ( value + 1 ) ) / DegreeAsRadian;
        }

        internal double GetScalerViewportScale( Rect viewportRect, double min, double max )
        {
            // Clamping keeps the projection finite, so the delta and the scale stay finite.
            min                     = Clamp( min );
            max                     = Clamp( max );

            double delta            = GetProjectedValue( max ) - GetProjectedValue( min );

            // Pixels per projected unit, found so the Mercator span fills the viewport height.
            return viewportRect.Height / delta;
        }


        /// <summary>
        /// Calculates the relative screen position from the given axis value. 
        /// </summary>
        /// <param name="unscaledValue">A value in axis units.</param>
        /// <param name="windowRect">A normalized (where relevant) rectangle indicating the current window.</param>
        /// <param name="viewportRect">A rectangle indicating the current viewport.</param>
        /// <param name="isInverted"><strong>True</strong> if the axis is reversed.</param>
        /// <returns>A pixel location (in terms of axis coordinates).  Multiple by the viewport to get the actual pixel
        /// location.</returns>
        public override double GetScaledValue( double unscaledValue, Rect windowRect, Rect viewportRect, bool isInverted )
        {
            double viewportScale    = ( (XamGeographicMap)_axis.SeriesViewer ).ViewportScale;
            double offset           = GetOffset( viewportRect, viewportScale );
            double value            = offset + GetScaledValue( unscaledValue, windowRect, viewportRect, viewportScale );

            return value;
        }

        internal double GetOffset( Rect viewportRect, double viewportScale )
        {
            // Measured from the minimum latitude, which sits at the bottom, so the offset centers
            // the full projected height inside the viewport.
            return ( viewportRect.Height - GetScaledValue( ActualMinimumValue, DefaultWindowRect, viewportRect, viewportScale ) ) / 2;
        }

        private double GetScaledValue( double unscaledValue, Rect windowRect, Rect viewportRect, double viewportScale )
        {
            double value    = GetScaledValue( unscaledValue, ActualMaximumValue, viewportScale );

            value           = ( value - windowRect.Top * viewportRect.Height ) / windowRect.Width;

            return value;
        }

        internal double GetScaledValue( double unscaledValue, double max, double viewportScale )
        {
            // Out-of-range latitudes stick to the edge instead of running off to infinity.
            unscaledValue   = Clamp( unscaledValue );

            double maxValue = GetProjectedValue( max );
            double projectedValue   = GetProjectedValue( unscaledValue );
            // Screen y grows downward, so the value is max minus point. Example: the equator with
            // max 85.0511 projects to about π, which is π·scale pixels below the top.
            double value    = ( maxValue - projectedValue ) * viewportScale;

            return value;
        }

        /// <summary>
        /// Mercator y for a latitude: 0.5·ln((1+sin φ)/(1−sin φ)), the same as atanh(sin φ). At
        /// ±85.0511 it is about ±π.
        /// </summary>
        private static double GetProjectedValue( double value )
        {
            double radianValue  = value * DegreeAsRadian;
            double sinValue     = Math.Sin( radianValue );

            double result       = 0.5 * Math.Log( ( 1 + sinValue ) / ( 1 - sinValue ) );

            return result;
        }

        private double Clamp( double value )
        {
            return MathUtil.Clamp( value, MinimumValue, MaximumValue );
        }

        private static readonly Rect DefaultWindowRect = new Rect( 0, 0, 1, 1 );

        #endregion // Base class overrides
    }
}
