/*
 * Maps an alignment string to a WPF HorizontalAlignment. Only the exact, case-sensitive text
 * Stretch gives Stretch, and null or anything else, even stretch or Left, gives Center.
 */
using System;
using System.Windows;
using DataBinding = Synetors.Models.Data.Bindings.DataConverter<string, System.Windows.HorizontalAlignment>;
using IConvertContext = Synetors.Models.Data.Bindings.IConvertContext;

namespace Synetors.Reports.DataMappings
{
    class HorizontalAlignmentMapping : DataBinding
    {
        public override HorizontalAlignment Convert(string value, IConvertContext context)
        {
            if((value != null) && value.Equals("Stretch"))
            {
                return HorizontalAlignment.Stretch;
            }

            return HorizontalAlignment.Center;
        }

        public override string ConvertBack(HorizontalAlignment value, IConvertContext context)
        {
            // Returns the enum name, so Left becomes the string Left, which Convert would read
            // back as Center.
            return value.ToString();
        }
    }
}
