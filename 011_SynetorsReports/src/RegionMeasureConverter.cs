/*
 * Converts a single Measure to and from a display string, using the unit implied by the property
 * descriptor. That unit is centimetres when the descriptor implements IRegionInfo with IsMetric
 * set, and inches otherwise. Printing rounds to at most two decimals in the invariant culture.
 * Parsing leaves the text syntax to MeasureConverter and then converts the result to the region's
 * unit.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Globalization;
using Synetors.Reports.Expressions;


namespace Synetors.Reports
{
    /// <summary>
    /// Converter for converting <see cref="Measure"/> to and from string
    /// </summary>
    public class RegionMeasureConverter : TypeConverter
    {

        /// <summary>
        /// Converts a Measure to a given type
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Null, or any value that is not a Measure, returns null for every destination type
            // before the base converter is consulted.
            if (value == null || !(value is Measure))
            {
                return null;
            }

            Measure measure = (Measure)value;

            if (destinationType == typeof(string))
            {
                // Stays false, meaning inches, unless a context exists and its property descriptor
                // reports a metric region.
                bool isMetric = false;
                if (context != null)
                {
                    IRegionInfo regionInfo = context.PropertyDescriptor as IRegionInfo;
                    if (regionInfo != null)
                    {
                        isMetric = regionInfo.IsMetric;
                    }
                }

                Unit m = isMetric ? Unit.Centimeter : Unit.Inch;

                // With "0.##", 2.5 prints as "2.5", 3 as "3" and 1.234 as "1.23". A space and the
                // unit's string value follow the number.
                return measure.ConvertTo(m).Value.ToString("0.##", CultureInfo.InvariantCulture)
                + " " + m.GetStringValue();
            }

            // Reached only for a Measure with a non-string destination type.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Validates whether the value can be converted to a given type
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts a value from a given type to Measure
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Passed to MeasureConverter as its fallback value.
            Measure defaultValue = default(Measure);

            string ruleString = value as string;

            if (ruleString != null)
            {
                // The parser returns an object, which is unboxed to Measure here.
                Measure measure = (Measure)MeasureConverter.ConvertFromStringToMeasure(ruleString, defaultValue);

                bool isMetric = false;
                if (context != null)
                {
                    IRegionInfo regionInfo = context.PropertyDescriptor as IRegionInfo;
                    if (regionInfo != null)
                    {
                        isMetric = regionInfo.IsMetric;
                    }
                }

                Unit m = isMetric ? Unit.Centimeter : Unit.Inch;

                // The parsed value is passed through ConvertTo with the same unit that the string
                // form uses.
                return measure.ConvertTo(m);
            }

            // Non-string inputs go to the base TypeConverter.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Validates whether the value can be converted to Measure
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) 
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

    }

}
