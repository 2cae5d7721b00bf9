using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// The tiles of Bing Maps: 256-pixel tiles addressed by quadkey. <see cref="TilePath"/> is
    /// the URI of a tile with the placeholders {quadkey}, {subdomain} and {culture}; a tile's
    /// subdomain is picked from <see cref="SubDomains"/> by the last digit of its quadkey, so
    /// the tiles spread over the servers.
    /// </summary>
    public class BingMapsTileSource : XamMultiScaleTileSource
    {
        public static readonly DependencyProperty TilePathProperty = DependencyProperty.Register("TilePath", typeof(string), typeof(BingMapsTileSource));

        public static readonly DependencyProperty SubDomainsProperty = DependencyProperty.Register("SubDomains", typeof(ObservableCollection<string>), typeof(BingMapsTileSource));

        public static readonly DependencyProperty CultureNameProperty = DependencyProperty.Register("CultureName", typeof(string), typeof(BingMapsTileSource));

        public BingMapsTileSource()
            : base(256 << 22, 256 << 22, 256, 256, 0)
        {
        }

        public string TilePath
        {
            get { return (string)GetValue(TilePathProperty); }
            set { SetValue(TilePathProperty, value); }
        }

        public ObservableCollection<string> SubDomains
        {
            get { return (ObservableCollection<string>)GetValue(SubDomainsProperty); }
            set { SetValue(SubDomainsProperty, value); }
        }

        public string CultureName
        {
            get { return (string)GetValue(CultureNameProperty); }
            set { SetValue(CultureNameProperty, value); }
        }

        protected internal override void GetTileLayers(int tileLevel, int tilePositionX, int tilePositionY, IList<object> tileImageLayerSources)
        {
            int zoom = GetZoomLevel(tileLevel);
            // Bing's levels start at 1: its world at zoom 0 has no tile.
            if (zoom < 1 || string.IsNullOrEmpty(TilePath))
                return;

            string quadKey = GetQuadKey(zoom, tilePositionX, tilePositionY);
            var subDomains = SubDomains;
            string subDomain = subDomains == null || subDomains.Count == 0 ? string.Empty : subDomains[(quadKey[quadKey.Length - 1] - '0') % subDomains.Count];

            tileImageLayerSources.Add(new Uri(TilePath
                .Replace("{quadkey}", quadKey)
                .Replace("{subdomain}", subDomain)
                .Replace("{culture}", CultureName ?? string.Empty)));
        }

        /// <summary>
        /// The quadkey of a tile: one digit per level from the top, the digit's bits being the
        /// column's (1) and the row's (2) bit at that level.
        /// </summary>
        internal static string GetQuadKey(int zoom, int tileX, int tileY)
        {
            var quadKey = new StringBuilder(zoom);
            for (int level = zoom; level > 0; level--)
            {
                int mask = 1 << (level - 1);
                int digit = ((tileX & mask) != 0 ? 1 : 0) + ((tileY & mask) != 0 ? 2 : 0);
                quadKey.Append((char)('0' + digit));
            }
            return quadKey.ToString();
        }
    }
}
