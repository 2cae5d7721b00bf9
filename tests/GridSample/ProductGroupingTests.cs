/*
 * Tests the sample grid's product list and the InventoryLevelsGroupByComparer, which must sort
 * every stock count into one of four bands.
 */
using System.Linq;
using XamWebGridCustomGrouping;
using Xunit;

namespace Synetors.Tests.GridSample
{
    public class ProductGroupingTests
    {
        [Fact]
        public void LoadDataGivesTheSeventySevenProducts()
        {
            var products = Product.LoadData();

            Assert.Equal(77, products.Count);
            Assert.Equal("Chai", products[0].ProductName);
            Assert.Equal(39, products[0].UnitsInStock);
            Assert.Equal(10, products[0].ReorderLevel);
        }

        [Fact]
        public void StockCountsGroupIntoFourBands()
        {
            var comparer = new InventoryLevelsGroupByComparer();

            // Groups come out in the order each first appears in the product list, each paired
            // here with its size.
            var bands = Product.LoadData().GroupBy(p => p.UnitsInStock, comparer)
                .Select(g => (g.Key, g.Count())).ToList();

            // Each group is keyed by its first product's count: Chai 39, Chef Anton's Cajun
            // Seasoning 53, Chef Anton's Gumbo Mix 0, Grandma's Boysenberry Spread 120.
            Assert.Equal(new[] { (39, 42), (53, 7), (0, 12), (120, 16) }, bands);
            // GroupBy compares hash codes first, so unequal codes put two counts in different
            // groups: 9 and 10 lie in different bands, as do 74 and 75.
            Assert.NotEqual(comparer.GetHashCode(9), comparer.GetHashCode(10));
            Assert.NotEqual(comparer.GetHashCode(74), comparer.GetHashCode(75));
        }
    }
}
