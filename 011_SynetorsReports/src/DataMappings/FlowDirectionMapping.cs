/*
 * Maps a boolean right-to-left flag to a WPF FlowDirection: true gives RightToLeft and false gives
 * LeftToRight. The input is a plain bool, so there is no null or default case to handle. The
 * mapping is one-way because ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows;
using DataBinding = Synetors.Models.Data.Bindings.DataConverter<bool, System.Windows.FlowDirection>;
using IConvertContext = Synetors.Models.Data.Bindings.IConvertContext;

namespace Synetors.Reports.DataMappings
{
    class FlowDirectionMapping : DataBinding
    {
        public override FlowDirection Convert(bool value, IConvertContext context)
        {
            
            if(value)
            {
                return FlowDirection.RightToLeft;
            }

            return FlowDirection.LeftToRight;
        }

        public override bool ConvertBack(FlowDirection value, IConvertContext context)
        {
            throw new NotSupportedException();
        }
    }
}
