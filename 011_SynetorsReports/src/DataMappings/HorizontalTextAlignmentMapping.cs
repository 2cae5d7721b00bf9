/*
 * Converts the report's horizontal alignment to WPF's for bindings. Convert hands off to the
 * static ConvertValue, which callers can also use without an instance. ConvertBack always throws,
 * so the mapping only works one way.
 */
using System;
using System.Windows;

namespace Synetors.Reports.DataMappings
{
    /// <summary>
    /// Maps a report text alignment to a WPF text alignment one to one; unknown values align left.
    /// </summary>
    internal class HorizontalTextAlignmentMapping : Models.Data.Bindings.DataConverter<TextAlign, TextAlignment>
    {
        public static TextAlignment ConvertValue(TextAlign value)
        {
            switch (value)
            {
                case TextAlign.Center:
                    return TextAlignment.Center;
                case TextAlign.Right:
                    return TextAlignment.Right;
                default:
                    return TextAlignment.Left;
            }
        }

        public override TextAlignment Convert(TextAlign value, Models.Data.Bindings.IConvertContext context)
        {
            return ConvertValue(value);
        }

        public override TextAlign ConvertBack(TextAlignment value, Models.Data.Bindings.IConvertContext context)
        {
            // Only the report-to-WPF direction exists; a caller that converts back gets
            // NotSupportedException rather than a guessed TextAlign.
            throw new NotSupportedException();
        }
    }
}
