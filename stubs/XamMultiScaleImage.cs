// Stands in for Silverlight's MultiScaleImage (deep zoom), which WPF lacks, as the map imagery
// (001 GeographicMapImagery) uses it: it holds its tile source and its viewport (ViewportOrigin
// and ViewportWidth in units of the image's width) and, when arranged, shows the tiles of the
// level that fits the viewport, each an Image of the URIs its source gives, placed over its area.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Only the tiles of one level are shown, and tiles that leave the view are dropped at once.
    /// This differs from Silverlight's MultiScaleImage, which keeps coarser levels visible while
    /// finer tiles load and animates viewport changes by default.
    /// </summary>
    public class XamMultiScaleImage : Control
    {
        private readonly Canvas _tiles = new Canvas { ClipToBounds = true };
        private readonly Dictionary<string, Image> _shown = new Dictionary<string, Image>();

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(XamMultiScaleTileSource), typeof(XamMultiScaleImage),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ViewportOriginProperty = DependencyProperty.Register("ViewportOrigin", typeof(Point), typeof(XamMultiScaleImage),
            new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(XamMultiScaleImage),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public XamMultiScaleImage()
        {
            AddVisualChild(_tiles);
        }

        public XamMultiScaleTileSource Source
        {
            get { return (XamMultiScaleTileSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Point ViewportOrigin
        {
            get { return (Point)GetValue(ViewportOriginProperty); }
            set { SetValue(ViewportOriginProperty, value); }
        }

        public double ViewportWidth
        {
            get { return (double)GetValue(ViewportWidthProperty); }
            set { SetValue(ViewportWidthProperty, value); }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _tiles;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _tiles.Measure(constraint);
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            ShowTiles(finalSize);
            _tiles.Arrange(new Rect(finalSize));
            return finalSize;
        }

        private void ShowTiles(Size size)
        {
            var source = Source;
            var wanted = new HashSet<string>();
            if (source != null && ViewportWidth > 0 && size.Width > 0 && size.Height > 0)
            {
                // The image's width on screen, and the level whose width is the nearest power of
                // two at or above it.
                double imageWidth = size.Width / ViewportWidth;
                int level = Math.Min(source.MaximumLevel, Math.Max(0, (int)Math.Ceiling(Math.Log(imageWidth, 2))));
                double levelWidth = Math.Ceiling(source.ImageWidth / Math.Pow(2, source.MaximumLevel - level));
                double levelHeight = Math.Ceiling(source.ImageHeight / Math.Pow(2, source.MaximumLevel - level));
                double scale = imageWidth / levelWidth;

                // The visible part of the level, in its pixels.
                double left = ViewportOrigin.X * levelWidth, top = ViewportOrigin.Y * levelWidth;
                double right = left + size.Width / scale, bottom = top + size.Height / scale;
                int columns = (int)Math.Ceiling(levelWidth / source.TileWidth), rows = (int)Math.Ceiling(levelHeight / source.TileHeight);

                for (int y = Math.Max(0, (int)(top / source.TileHeight)); y < rows && y * source.TileHeight < bottom; y++)
                {
                    for (int x = Math.Max(0, (int)(left / source.TileWidth)); x < columns && x * source.TileWidth < right; x++)
                    {
                        var layers = new List<object>();
                        source.GetTileLayers(level, x, y, layers);
                        foreach (Uri uri in layers)
                        {
                            string key = uri.OriginalString;
                            wanted.Add(key);
                            Image image;
                            if (!_shown.TryGetValue(key, out image))
                            {
                                image = new Image { Source = new BitmapImage(uri), Stretch = Stretch.Fill };
                                _shown.Add(key, image);
                                _tiles.Children.Add(image);
                            }
                            image.Width = source.TileWidth * scale;
                            image.Height = source.TileHeight * scale;
                            Canvas.SetLeft(image, (x * source.TileWidth - left) * scale);
                            Canvas.SetTop(image, (y * source.TileHeight - top) * scale);
                        }
                    }
                }
            }

            foreach (var key in new List<string>(_shown.Keys))
            {
                if (!wanted.Contains(key))
                {
                    _tiles.Children.Remove(_shown[key]);
                    _shown.Remove(key);
                }
            }
        }
    }
}
