using System.Linq;
using Synetors.Controls.Charts;
using Xunit;

namespace Synetors.Tests
{
    public class ContourValueTests
    {
        [Fact]
        public void LinearResolverSpacesLevelsEvenlyInsideTheColumnRange()
        {
            var items = new[] { 30.0, 0.0, 100.0, 55.0 }.Select(v => new Sample { Value = v }).ToList();
            var column = new FastItemsSource { ItemsSource = items }.RegisterColumn("Value");
            var resolver = new LinearContourValueResolver();

            Assert.Equal(10, resolver.GetContourValues(column).Count());
            resolver.ValueCount = 4;

            // Mono's WindowsBase calls no property-changed callback, so the Updated event that
            // ValueCount raises through it is followed by reading.
            Assert.Equal(new[] { 20.0, 40.0, 60.0, 80.0 }, resolver.GetContourValues(column));
        }

        internal class Sample
        {
            public double Value { get; set; }
        }
    }
}
