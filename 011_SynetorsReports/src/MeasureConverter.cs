namespace Synetors.Reports
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Converts a Measure from its text ("2.5cm"); to text it goes through Measure.ToString.
    /// </summary>
    public class MeasureConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            return text != null ? new Measure(text) : base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// The measure that the text gives, or the default value for text that is no measure.
        /// </summary>
        internal static object ConvertFromStringToMeasure(string value, Measure defaultValue)
        {
            try
            {
                return new Measure(value);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }
    }

    /// <summary>
    /// Reads a Thickness from its four measures "left, top, right, bottom" (or one for all four).
    /// </summary>
    public class ThicknessConverter : TypeConverter
    {
        /// <summary>
        /// The thickness that the text gives; a side whose text is no measure keeps the default
        /// value's side, and text of another number of sides gives the default value.
        /// </summary>
        internal static Thickness ConvertFromStringToThickness(string value, Thickness defaultValue)
        {
            var sides = value.Split(',');
            if (sides.Length == 1)
                sides = new[] { sides[0], sides[0], sides[0], sides[0] };
            else if (sides.Length != 4)
                return defaultValue;

            return new Thickness(
                (Measure)MeasureConverter.ConvertFromStringToMeasure(sides[0], defaultValue.Left),
                (Measure)MeasureConverter.ConvertFromStringToMeasure(sides[1], defaultValue.Top),
                (Measure)MeasureConverter.ConvertFromStringToMeasure(sides[2], defaultValue.Right),
                (Measure)MeasureConverter.ConvertFromStringToMeasure(sides[3], defaultValue.Bottom));
        }
    }
}
