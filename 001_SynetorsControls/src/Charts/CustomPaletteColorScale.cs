using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// A component that can describe values in terms of colors based on a user-defined palette.
    /// </summary>
    public class CustomPaletteColorScale : ColorScale
    {
        #region Constants

        /// <summary>
        /// These names must match the registered dependency properties, because PropertyUpdated
        /// receives them.
        /// </summary>
        private const string MinimumValuePropertyName = "MinimumValue";
        private const string MaximumValuePropertyName = "MaximumValue";
        private const string InterpolationModePropertyName              = "InterpolationMode";

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref='MinimumValue'/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty  = DependencyProperty.Register(
            MinimumValuePropertyName, 
            typeof( double ), 
            typeof( CustomPaletteColorScale ), 
            new PropertyMetadata( double.NaN, ( sender, e ) =>
            {
                ( sender as CustomPaletteColorScale ).PropertyUpdated( 
                    MinimumValuePropertyName, 
                    e.OldValue, e.NewValue );
            } ) );
        /// <summary>
        /// Identifies the <see cref='MaximumValue'/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty  = DependencyProperty.Register(
            MaximumValuePropertyName, 
            typeof( double ), 
            typeof( CustomPaletteColorScale ), 
            new PropertyMetadata( double.NaN, ( sender, e ) =>
            {
                ( sender as CustomPaletteColorScale ).PropertyUpdated( 
                    MaximumValuePropertyName, 
                    e.OldValue, e.NewValue );
            } ) );

        /// <summary>
        /// Identifies the <see cref='InterpolationMode'/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InterpolationModeProperty = DependencyProperty.Register(
            InterpolationModePropertyName, 
            typeof( ColorScaleInterpolationMode ), 
            typeof( CustomPaletteColorScale ), 
            new PropertyMetadata( ColorScaleInterpolationMode.Select, ( sender, e ) =>
            {
                ( sender as CustomPaletteColorScale ).PropertyUpdated( 
                    InterpolationModePropertyName, 
                    e.OldValue, e.NewValue );
            } ) );

        #endregion

        #region Dependency Property Accessors
        /// <summary>
        /// Gets or sets the value corresponding to the start of the color palette.  
        /// Colors which represent values smaller than the minimum value in the range
        /// will use the first <see cref='Color'/> in the <see cref='Palette'/>.
        /// </summary>
        /// <value>The minimum value corresponding to the start of the palette.</value>
        public double MinimumValue
        {
            get
            {
                return (double)this.GetValue( MinimumValueProperty );
            }
            set
            {
                this.SetValue( MinimumValueProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the value corresponding to the end of the color palette.  
        /// Colors which represent values larger than the maximum value in the range
        /// will use the last <see cref='Color'/> in the <see cref='Palette'/>.
        /// </summary>
        /// <value>The maximum value corresponding to the end of the palette.</value>
        public double MaximumValue
        {
            get
            {
                return (double)this.GetValue( MaximumValueProperty );
            }
            set
            {
                this.SetValue( MaximumValueProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the mode used to determine the resulting color for a given value.
        /// </summary>
        /// <value>The mode to be used when determining the final color based on a value and the palette.</value>
        public ColorScaleInterpolationMode InterpolationMode
        {
            get
            {
                return (ColorScaleInterpolationMode)this.GetValue( InterpolationModeProperty );
            }
            set
            {
                this.SetValue( InterpolationModeProperty, value );
            }
        }
        #endregion

        /// <summary>
        /// A list of colors to use to describe all of the unscaled values between 
        /// the <see cref='MinimumValue'/> and the <see cref='MaximumValue'/>.
        /// </summary>
        [TypeConverter( typeof( ColorCollectionConverter ) )]
        public ObservableCollection<Color> Palette
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the color that corresponds to the supplied unscaled value using the palette.
        /// </summary>
        /// <param name="value">The unscaled value.</param>
        /// <param name="valueColumn">The value column from which the value was taken.</param>
        /// <returns>A <see cref='Color'/> that represents the provided value.</returns>
        public override Color GetColor( double value, IFastItemColumn<double> valueColumn )
        {
            // Transparent marks "no color": no palette, or no column to take default bounds from.
            if ( Palette == null || Palette.Count == 0 || valueColumn == null )
                return Colors.Transparent;

            // A NaN bound falls back to the column's own minimum or maximum, so a range set on
            // only one side still works.
            double minValue         = double.IsNaN( MinimumValue ) ? valueColumn.Minimum : MinimumValue;
            double maxValue         = double.IsNaN( MaximumValue ) ? valueColumn.Maximum : MaximumValue;

            // Equal bounds divide by zero and give NaN or Infinity, which the next check turns
            // into Transparent.
            double linearScale      = ( value - minValue ) / ( maxValue - minValue );

            // Values outside [min, max] give Transparent here, not the first or last palette
            // color.
            if ( double.IsNaN( linearScale ) || double.IsInfinity( linearScale ) || linearScale < 0 || linearScale > 1 )
                return Colors.Transparent;

            // Spreads [0,1] across the palette indices. Example: 4 colors and scale 0.5 give 1.5.
            double virtualIndex     = linearScale * ( Palette.Count - 1 );

            switch ( InterpolationMode )
            {
                    case ColorScaleInterpolationMode.InterpolateHSV:
                    case ColorScaleInterpolationMode.InterpolateRGB:
                    {
                        // Floor and Ceiling are the same at an exact index, so the blend then
                        // returns that one color. With a single color both are index 0.
                        double startIndex               = Math.Floor( virtualIndex );
                        double endIndex                 = Math.Ceiling( virtualIndex );

                        var startColor                  = Palette[ (int)startIndex ];
                        var endColor                    = Palette[ (int)endIndex ];

                        // The fraction between the two neighbours. Example: 1.5 gives colors 1 and
                        // 2 at 0.5.
                        double normalizedIndex          = virtualIndex - startIndex;

                        Synetors.InterpolationMode interpolationMode = InterpolationMode == ColorScaleInterpolationMode.InterpolateHSV ?
                            Synetors.InterpolationMode.HSV : Synetors.InterpolationMode.RGB;

                        return ColorUtil.GetInterpolation( startColor, normalizedIndex, endColor, interpolationMode );
                    }

                    case ColorScaleInterpolationMode.Select:
                    default:
                    {
                        // Math.Round uses banker's rounding, so 0.5 goes to 0 and 1.5 goes to 2.
                        int index                       = (int)Math.Round( virtualIndex );
                        return Palette[ index ];
                    }
            }
        }

        /// <summary>
        /// Gets a <see cref='Color'/> that is a linear interpolation from start to end at
        /// the position specified by position.
        /// </summary>
        /// <param name="start">The starting <see cref='Color'/>.</param>
        /// <param name="end">The ending <see cref='Color'/>.</param>
        /// <param name="position">A <see cref='double'/> between 0 and 1 that tells how far
        /// between start and end should be used for the color.  A position of 0 should return
        /// a <see cref='Color'/> equal to start.  A position of 1 should return a 
        /// <see cref='Color'/> equal to end.</param>
        /// <returns>A <see cref='Color'/> interpolated between start and end.</returns>
        private Color InterpolateBetween( Color start, Color end, double position )
        {
            // The channel differences are int, so they may be negative. The blended result always
            // stays between the two byte values, so the casts to byte never wrap.
            int deltaAlpha                      = ( end.A ) - ( start.A );
            int deltaRed                        = ( end.R ) - ( start.R );
            int deltaGreen                      = ( end.G ) - ( start.G );
            int deltaBlue                       = ( end.B ) - ( start.B );

            double alpha                        = ( start.A ) + ( position * deltaAlpha );
            double red                          = ( start.R ) + ( position * deltaRed );
            double green                        = ( start.G ) + ( position * deltaGreen );
            double blue                         = ( start.B ) + ( position * deltaBlue );

            return Color.FromArgb( (byte)alpha, (byte)red, (byte)green, (byte)blue );
        }


    }
}
