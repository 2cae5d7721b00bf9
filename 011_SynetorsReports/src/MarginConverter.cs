/*
 * Turns a Margin into a four-part display string and parses such a string back into a Margin. In
 * both directions the unit is chosen by the property descriptor: centimetres when
 * context.PropertyDescriptor implements IRegionInfo with IsMetric set, otherwise inches, which is
 * also the case with no context. A "(mirrored)" suffix carries the Mirrored flag both ways. When
 * parsing, ThicknessConverter reads the four values, MarginsHelper.DefaultMargins supplies its
 * fallback, and each side is then converted to the chosen unit.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Synetors.Reports.Expressions;

namespace Synetors.Reports
{
    /// <summary>
    /// A type converter for converting Margin to and from string
    /// </summary>
    public class MarginConverter : TypeConverter
    {
        /// <summary>
        /// ConvertTo writes this suffix after a space and ConvertFrom strips it, so both must use
        /// this same constant for Mirrored to round-trip.
        /// </summary>
        private const string MirroredString = "(mirrored)";
        /// <summary>
        /// Converts a Margin to a given type
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Null, or any value that is not a Margin, yields null for every destination type
            // without consulting the base converter.
            Margin ruleValue = value as Margin;
            if (ruleValue == null)
            {
                return null;
            }
            else
            {
                if (destinationType == typeof(string))
                {
                    // Stays false, meaning inches, unless a context exists and its property
                    // descriptor reports a metric region.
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

                    // Each side is converted to the chosen unit and printed with "0.##" in the
                    // invariant culture, so 2.5 prints as "2.5", 3 as "3" and 1.234 as "1.23". A
                    // space and the unit's string value follow each number. Sides appear in Left,
                    // Top, Right, Bottom order, and " (mirrored)" is appended only when Mirrored
                    // is set.
                    return string.Format(CultureInfo.CurrentCulture,
                        "{0}, {1}, {2}, {3}{4}",
                        ruleValue.Left.ConvertTo(m).Value.ToString("0.##", CultureInfo.InvariantCulture) + " " + m.GetStringValue(),
                        ruleValue.Top.ConvertTo(m).Value.ToString("0.##", CultureInfo.InvariantCulture) + " " + m.GetStringValue(),
                        ruleValue.Right.ConvertTo(m).Value.ToString("0.##", CultureInfo.InvariantCulture) + " " + m.GetStringValue(),
                        ruleValue.Bottom.ConvertTo(m).Value.ToString("0.##", CultureInfo.InvariantCulture) + " " + m.GetStringValue(),
                        ruleValue.Mirrored ? " " + MirroredString : string.Empty);
                }
            }

            // Reached only for a Margin with a non-string destination type.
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
        /// Converts a value from a given type to Margin
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Passed to the thickness parser as its fallback value.
            Margin defaultValue = MarginsHelper.DefaultMargins;

            string ruleString = value as string;

            if (ruleString != null)
            {
                bool mirrored = false;

                // The suffix match is culture-sensitive. After the suffix is removed, the space
                // that ConvertTo wrote before it stays at the end of the string handed to the
                // parser.
                if (ruleString.EndsWith(MirroredString, StringComparison.CurrentCulture))
                {
                    mirrored = true;
                    ruleString = ruleString.Substring(0, ruleString.Length - MirroredString.Length);
                }

                Thickness defaultThickness = new Thickness(defaultValue.Left,
                    defaultValue.Top, defaultValue.Right, defaultValue.Bottom);

                Thickness thickness = ThicknessConverter.ConvertFromStringToThickness(
                    ruleString, defaultThickness);

                // The same region check as ConvertTo, so parsing and printing agree on the unit.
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

                // Each parsed side is passed through ConvertTo with the region's unit before being
                // stored, matching the unit that ConvertTo prints.
                return new Margin
                {
                    Left = thickness.Left.ConvertTo(m),
                    Top = thickness.Top.ConvertTo(m),
                    Right = thickness.Right.ConvertTo(m),
                    Bottom = thickness.Bottom.ConvertTo(m),
                    Mirrored = mirrored
                };
            }

            // Non-string inputs go to the base TypeConverter.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Validates whether the value can be converted to Margin
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) 
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

    }
}
