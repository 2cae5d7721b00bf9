/*
 * Maps an alignment string to a WPF VerticalAlignment. Only the exact, case-sensitive text Stretch
 * gives Stretch, and null or anything else, even stretch or Top, gives Center.
 */
using System;
using System.Windows;
using DataBinding = Synetors.Models.Data.Bindings.DataConverter<string, System.Windows.VerticalAlignment>;
using IConvertContext = Synetors.Models.Data.Bindings.IConvertContext;

namespace Synetors.Reports.DataMappings
{
    class VerticalAlignmentMapping : DataBinding
    {
        public override VerticalAlignment Convert(string value, IConvertContext context)
        {
            if((value != null) && value.Equals("Stretch"))
            {
                return VerticalAlignment.Stretch;
            }

            return VerticalAlignment.Center;
        }

        public override string ConvertBack(VerticalAlignment value, IConvertContext context)
        {
            // Returns the enum name, so Top becomes the string Top, which Convert would read back
            // as Center.
            return value.ToString();
        }
    }
}
