/*
 * Converts between the report's font weight and WPF's FontWeight in both directions, recognising
 * only Bold; every other weight maps to Normal. The chart viewer calls the static ConvertValue
 * directly.
 */
using System;
using System.Windows;

namespace Synetors.Reports.DataMappings
{
    internal class FontWeightMapping : Models.Data.Bindings.DataConverter<FontWeight, System.Windows.FontWeight>
    {
        public static System.Windows.FontWeight ConvertValue(FontWeight value)
        {
            if (value == FontWeight.Bold)
                return System.Windows.FontWeights.Bold;

            return System.Windows.FontWeights.Normal;
        }

        public override System.Windows.FontWeight Convert(FontWeight value, Models.Data.Bindings.IConvertContext context)
        {
            return ConvertValue(value);
        }

        public override FontWeight ConvertBack(System.Windows.FontWeight value, Models.Data.Bindings.IConvertContext context)
        {
            // A WPF SemiBold or Black weight therefore reads back as Normal, not Bold.
            if (value == System.Windows.FontWeights.Bold)
                return FontWeight.Bold;

            return FontWeight.Normal;
        }
    }
}
