using System;
using System.Collections.Generic;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// The tiles of OpenStreetMap: 256-pixel tiles of the spherical-Mercator world, addressed by
    /// zoom level, column and row.
    /// </summary>
    public class OpenStreetMapTileSource : XamMultiScaleTileSource
    {
        private const string TilePath = "https://tile.openstreetmap.org/{0}/{1}/{2}.png";

        public OpenStreetMapTileSource()
            : base(256 << 22, 256 << 22, 256, 256, 0)
        {
        }

        protected internal override void GetTileLayers(int tileLevel, int tilePositionX, int tilePositionY, IList<object> tileImageLayerSources)
        {
            int zoom = GetZoomLevel(tileLevel);
            if (zoom >= 0)
                tileImageLayerSources.Add(new Uri(string.Format(TilePath, zoom, tilePositionX, tilePositionY)));
        }
    }
}
