using System;
using System.Windows;

namespace Synetors.Reports.DataMappings
{
    /// <summary>
    /// Maps a report text decoration to WPF text decorations: Underline underlines, None (and any
    /// other value) decorates nothing.
    /// </summary>
    internal class TextDecorationMapping : Models.Data.Bindings.DataConverter<TextDecoration, TextDecorationCollection>
    {
        public static TextDecorationCollection ConvertValue(TextDecoration value)
        {
            if (value == TextDecoration.Underline)
                return System.Windows.TextDecorations.Underline;

            return null;
        }

        public override TextDecorationCollection Convert(TextDecoration value, Models.Data.Bindings.IConvertContext context)
        {
            return ConvertValue(value);
        }

        public override TextDecoration ConvertBack(TextDecorationCollection value, Models.Data.Bindings.IConvertContext context)
        {
            throw new NotSupportedException();
        }
    }
}
