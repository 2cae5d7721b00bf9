using System;
using System.Windows;

namespace Synetors.Reports.DataMappings
{
    /// <summary>
    /// Maps a report vertical text alignment to a WPF vertical alignment: Middle becomes Center;
    /// unknown values align to the top.
    /// </summary>
    internal class VerticalTextAlignmentMapping : Models.Data.Bindings.DataConverter<VerticalAlign, VerticalAlignment>
    {
        public static VerticalAlignment ConvertValue(VerticalAlign value)
        {
            switch (value)
            {
                case VerticalAlign.Middle:
                    return VerticalAlignment.Center;
                case VerticalAlign.Bottom:
                    return VerticalAlignment.Bottom;
                default:
                    return VerticalAlignment.Top;
            }
        }

        public override VerticalAlignment Convert(VerticalAlign value, Models.Data.Bindings.IConvertContext context)
        {
            return ConvertValue(value);
        }

        public override VerticalAlign ConvertBack(VerticalAlignment value, Models.Data.Bindings.IConvertContext context)
        {
            throw new NotSupportedException();
        }
    }
}
