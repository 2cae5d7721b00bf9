using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// A class that converts a string like Color1 Color2 Color3 Color4 to an ObservableCollection of colors.
    /// </summary>
    public class ColorCollectionConverter : TypeConverter
    {
        #region Base class overrides

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">The Type that represents the type you want to convert from. </param>
        /// <returns><strong>True</strong> if the converter can convert an object of the given type to the type of this converter, <strong>false</strong> if not. </returns>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            // Only strings are handled here; every other source type goes to the base converter.
            return sourceType == typeof( string ) || base.CanConvertFrom( context, sourceType );
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The Object to convert.</param>
        /// <returns>An ObservableCollection which represents the converted value.</returns>
        /// <exception cref="NotSupportedException">The conversion cannot be performed.</exception>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            // A value that is not a string falls through to the base class, which throws
            // NotSupportedException.
            var stringValue     = value as string;

            if ( stringValue == null )
                return base.ConvertFrom( context, culture, value );

            ObservableCollection<Color> result      = new ObservableCollection<Color>();

            // Colors are split on single spaces only, so "Red  Blue" yields an empty token that
            // goes to ColorConverter.FromString. An empty string likewise becomes one empty token.
            foreach ( string color in stringValue.Split( ' ' ) )
            {
                var colorResult = ColorConverter.FromString( color );

                result.Add( colorResult );
            }

            return result;
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A Type that represents the type you want to convert to. </param>
        /// <returns><strong>True</strong> if the converter can convert the object to the specified type, otherwise <strong>false</strong>.</returns>
        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            // The converter claims string as a target, but it overrides no ConvertTo here, so
            // conversion is left to the base converter.
            return destinationType == typeof( string ) || base.CanConvertTo( context, destinationType );
        }

        #endregion // Base class overrides
    }
}
