/*
 * Converts the report's axis label location to the chart control's location of the same name, one
 * case per location, with any unlisted value falling back to OutsideTop. The chart viewer calls
 * the static ConvertValue directly when it builds axis label settings. Convert delegates to
 * ConvertValue, so both paths agree. The conversion runs one way only, because ConvertBack throws
 * NotSupportedException.
 */
using System;
using Synetors.Reports;
using DataBinding = Synetors.Models.Data.Bindings.DataConverter<Synetors.Reports.AxisLabelsLocation, Synetors.Controls.Charts.AxisLabelsLocation>;
using IConvertContext = Synetors.Models.Data.Bindings.IConvertContext;

namespace Synetors.Reports.DataMappings
{
    internal class AxisLabelsLocationMapping : DataBinding
    {
        public static Synetors.Controls.Charts.AxisLabelsLocation ConvertValue(AxisLabelsLocation value)
        {
            switch (value)
            {
                case AxisLabelsLocation.InsideBottom:
                    return Synetors.Controls.Charts.AxisLabelsLocation.InsideBottom;
                case AxisLabelsLocation.InsideLeft:
                    return Synetors.Controls.Charts.AxisLabelsLocation.InsideLeft;
                case AxisLabelsLocation.InsideRight:
                    return Synetors.Controls.Charts.AxisLabelsLocation.InsideRight;
                case AxisLabelsLocation.InsideTop:
                    return Synetors.Controls.Charts.AxisLabelsLocation.InsideTop;
                case AxisLabelsLocation.OutsideBottom:
                    return Synetors.Controls.Charts.AxisLabelsLocation.OutsideBottom;
                case AxisLabelsLocation.OutsideLeft:
                    return Synetors.Controls.Charts.AxisLabelsLocation.OutsideLeft;
                case AxisLabelsLocation.OutsideRight:
                    return Synetors.Controls.Charts.AxisLabelsLocation.OutsideRight;
                case AxisLabelsLocation.OutsideTop:
                    return Synetors.Controls.Charts.AxisLabelsLocation.OutsideTop;
                // An undefined enum value, such as one cast from an integer, gets OutsideTop, the
                // same location the chart viewer uses when label settings are absent.
                default:
                    return Synetors.Controls.Charts.AxisLabelsLocation.OutsideTop;
            }   
        }

        public override Synetors.Controls.Charts.AxisLabelsLocation Convert(AxisLabelsLocation value, IConvertContext context)
        {
            return ConvertValue(value);
        }

        /// <summary>
        /// One-way mapping; a two-way binding that writes back throws here.
        /// </summary>
        public override AxisLabelsLocation ConvertBack(Synetors.Controls.Charts.AxisLabelsLocation value, IConvertContext context)
        {
            throw new NotSupportedException();
        }
    }
}
