using System;
using System.Collections.Generic;
using System.Windows;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// The tiles of CloudMade: the account's API <see cref="Key"/> and the style named by
    /// <see cref="Parameter"/>, in 256-pixel tiles addressed by zoom level, column and row.
    /// </summary>
    public class CloudMadeTileSource : XamMultiScaleTileSource
    {
        private const string TilePath = "http://tile.cloudmade.com/{0}/{1}/{2}/{3}/{4}/{5}.png";

        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(string), typeof(CloudMadeTileSource));

        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register("Parameter", typeof(string), typeof(CloudMadeTileSource));

        public CloudMadeTileSource()
            : base(256 << 22, 256 << 22, 256, 256, 0)
        {
        }

        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public string Parameter
        {
            get { return (string)GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        protected internal override void GetTileLayers(int tileLevel, int tilePositionX, int tilePositionY, IList<object> tileImageLayerSources)
        {
            int zoom = GetZoomLevel(tileLevel);
            // Without a key the server gives no tiles.
            if (zoom >= 0 && !string.IsNullOrEmpty(Key))
                tileImageLayerSources.Add(new Uri(string.Format(TilePath, Key, Parameter, TileWidth, zoom, tilePositionX, tilePositionY)));
        }
    }
}
