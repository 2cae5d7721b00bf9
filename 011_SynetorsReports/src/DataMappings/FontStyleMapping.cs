/*
 * Converts between the report's font style and WPF's FontStyle in both directions. On the way in
 * only Italic and Normal are listed, and any unlisted value becomes Normal. The chart viewer also
 * calls the static ConvertValue directly when it builds axis label settings.
 */
using System;
using System.Windows;

namespace Synetors.Reports.DataMappings
{
    internal class FontStyleMapping : Models.Data.Bindings.DataConverter<FontStyle, System.Windows.FontStyle>
    {
        public static System.Windows.FontStyle ConvertValue(FontStyle value)
        {
            switch (value)
            {
                case FontStyle.Italic:
                    return System.Windows.FontStyles.Italic;
                case FontStyle.Normal:
                    return System.Windows.FontStyles.Normal;
                default:
                    return System.Windows.FontStyles.Normal;
            }   
        }

        public override System.Windows.FontStyle Convert(FontStyle value, Models.Data.Bindings.IConvertContext context)
        {
            return ConvertValue(value);
        }

        public override FontStyle ConvertBack(System.Windows.FontStyle value, Models.Data.Bindings.IConvertContext context)
        {
            // Any WPF style other than Italic, such as Oblique, comes back as Normal.
            if (value == System.Windows.FontStyles.Italic)
                return FontStyle.Italic;

            return FontStyle.Normal;
        }
    }
}
