/*
 * Checks the URI each tile source builds for a tile, reaching the non-public GetTileLayers through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Synetors.Controls.Maps;
using Xunit;

namespace Synetors.Tests
{
    public class TileSourceTests
    {
        // Tiles are 256 pixels: level 8 shows the whole world on one tile (zoom 0).
        [Fact]
        public void TileSourcesGiveTheUriOfATileAtALevelAndPosition()
        {
            var openStreetMap = new OpenStreetMapTileSource();
            Assert.Equal(256 << 22, openStreetMap.ImageWidth);
            // Level 11 is zoom 3, so the URI reads zoom/column/row as 3/4/2; level 7 lies below
            // zoom 0 and gives no tile.
            Assert.Equal(new[] { "https://tile.openstreetmap.org/3/4/2.png" }, Tiles(openStreetMap, 11, 4, 2));
            Assert.Empty(Tiles(openStreetMap, 7, 0, 0));

            var bing = new BingMapsTileSource
            {
                TilePath = "http://ecn.{subdomain}.tiles.virtualearth.net/tiles/r{quadkey}.jpeg?g=1&mkt={culture}",
                SubDomains = new ObservableCollection<string> { "t0", "t1", "t2", "t3" },
                CultureName = "en-GB"
            };
            // Column 3, row 5 at zoom 3 is quadkey 213, served by the subdomain of its last digit.
            Assert.Equal(new[] { "http://ecn.t3.tiles.virtualearth.net/tiles/r213.jpeg?g=1&mkt=en-GB" }, Tiles(bing, 11, 3, 5));
            // Level 9 is zoom 1: column 0, row 1 gives quadkey digit 0 + 2 × 1 = 2, and so
            // subdomain t2.
            Assert.Equal(new[] { "http://ecn.t2.tiles.virtualearth.net/tiles/r2.jpeg?g=1&mkt=en-GB" }, Tiles(bing, 9, 0, 1));
            // At zoom 0 the quadkey is empty and no tile is given.
            Assert.Empty(Tiles(bing, 8, 0, 0));

            var cloudMade = new CloudMadeTileSource { Parameter = "997" };
            // Without a Key the CloudMade source gives no tile; with one, the URI holds the key,
            // Parameter, the 256 tile size, zoom 2, column and row.
            Assert.Empty(Tiles(cloudMade, 10, 1, 2));
            cloudMade.Key = "KEY";
            Assert.Equal(new[] { "http://tile.cloudmade.com/KEY/997/256/2/1/2.png" }, Tiles(cloudMade, 10, 1, 2));
        }

        private static string[] Tiles(XamMultiScaleTileSource source, int level, int x, int y)
        {
            var layers = new List<object>();
            source.GetType().GetMethod("GetTileLayers", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(source, new object[] { level, x, y, layers });
            return layers.Select(uri => ((Uri)uri).OriginalString).ToArray();
        }
    }
}
