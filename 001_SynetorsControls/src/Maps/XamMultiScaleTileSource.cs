using System;
using System.Collections.Generic;
using System.Windows;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// The source of the tiles that a <see cref="XamMultiScaleImage"/> shows: an image of
    /// <see cref="ImageWidth"/> by <see cref="ImageHeight"/> pixels, cut at each level into tiles
    /// of <see cref="TileWidth"/> by <see cref="TileHeight"/> pixels. At level n the image is
    /// 2^n pixels across its longer side, so the level at which the image fits one tile is the
    /// tile server's zoom level 0.
    /// </summary>
    public abstract class XamMultiScaleTileSource : DependencyObject
    {
        protected XamMultiScaleTileSource(int imageWidth, int imageHeight, int tileWidth, int tileHeight, int tileOverlap)
        {
            ImageWidth = imageWidth;
            ImageHeight = imageHeight;
            TileWidth = tileWidth;
            TileHeight = tileHeight;
            TileOverlap = tileOverlap;
        }

        public int ImageWidth { get; private set; }

        public int ImageHeight { get; private set; }

        public int TileWidth { get; private set; }

        public int TileHeight { get; private set; }

        public int TileOverlap { get; private set; }

        /// <summary>
        /// The highest level: the one at which the image has its full size.
        /// </summary>
        public int MaximumLevel
        {
            get { return Log2(Math.Max(ImageWidth, ImageHeight)); }
        }

        /// <summary>
        /// The tile server's zoom level of a level: 0 where the whole image fits one tile,
        /// negative below it.
        /// </summary>
        protected int GetZoomLevel(int tileLevel)
        {
            return tileLevel - Log2(TileWidth);
        }

        /// <summary>
        /// The smallest n with 2^n at least <paramref name="size"/>.
        /// </summary>
        private static int Log2(int size)
        {
            int n = 0;
            while ((1L << n) < size)
                n++;
            return n;
        }

        /// <summary>
        /// Adds the URIs of the images that make up the tile at the given level and position
        /// (column and row from the top left) to <paramref name="tileImageLayerSources"/>; none
        /// where the source has no tile there.
        /// </summary>
        protected internal abstract void GetTileLayers(int tileLevel, int tilePositionX, int tilePositionY, IList<object> tileImageLayerSources);
    }
}
