/*
 * Checks that the report-side DockEdge and AxisLabelsLocation values convert to the chart-control
 * values of the same name, with the DockEdge renamings traced below. The static ConvertValue and
 * the instance Convert must agree. Out-of-range values get a fixed fallback, and converting back
 * is refused.
 */
using System;
using Synetors.Reports.DataMappings;
using Xunit;
using ChartLocation = Synetors.Controls.Charts.AxisLabelsLocation;
using ReportEdge = Synetors.Reports.DockEdge;
using ReportLocation = Synetors.Reports.AxisLabelsLocation;

namespace Synetors.Tests
{
    public class ChartMappingTests
    {
        [Fact]
        public void LegendEdgesLoseTheOutsidePrefixAndBothEntriesOfTheMappingAgree()
        {
            var mapping = new DockEdgeMapping();
            foreach (ReportEdge edge in Enum.GetValues(typeof(ReportEdge)))
            {
                // A report edge named OutsideX is expected as X. Central must become Center,
                // because stripping the prefix would leave a name the chart enum does not use.
                var expected = edge == ReportEdge.Central ? "Center" : edge.ToString().Replace("Outside", "");
                Assert.Equal(expected, DockEdgeMapping.ConvertValue(edge).ToString());
                Assert.Equal(DockEdgeMapping.ConvertValue(edge), mapping.Convert(edge, null));
            }

            // An undefined report edge such as 99 falls back to InsideBottom on both the static
            // and the instance path.
            Assert.Equal(Synetors.Controls.DockEdge.InsideBottom, DockEdgeMapping.ConvertValue((ReportEdge)99));
            Assert.Equal(Synetors.Controls.DockEdge.InsideBottom, mapping.Convert((ReportEdge)99, null));
            Assert.Throws<NotSupportedException>(() => mapping.ConvertBack(Synetors.Controls.DockEdge.Top, null));
        }

        [Fact]
        public void AxisLabelLocationsMapByNameAndUnknownOnesGoOutsideTop()
        {
            foreach (ReportLocation location in Enum.GetValues(typeof(ReportLocation)))
                Assert.Equal(location.ToString(), AxisLabelsLocationMapping.ConvertValue(location).ToString());

            // An undefined report location such as 99 falls back to OutsideTop.
            Assert.Equal(ChartLocation.OutsideTop, new AxisLabelsLocationMapping().Convert((ReportLocation)99, null));
        }
    }
}
