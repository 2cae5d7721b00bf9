// Stand-in for Silverlight's System.Windows.Media.Imaging.WriteableBitmap as the chart series use
// it: a bitmap made from its size whose Pixels (premultiplied ARGB, row by row) are written
// directly and shown after Invalidate. WPF's class is sealed and has neither the Pixels array nor
// Invalidate; this one keeps the pixels and copies them into a WPF WriteableBitmap (Pbgra32, the
// same layout) that it hands out as the ImageSource.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Synetors.Controls.Charts
{
    public class WriteableBitmap
    {
        private readonly System.Windows.Media.Imaging.WriteableBitmap _bitmap;

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
            // WPF refuses an empty bitmap; an empty one here shows a single clear pixel.
            _bitmap = new System.Windows.Media.Imaging.WriteableBitmap(Math.Max(1, pixelWidth), Math.Max(1, pixelHeight), 96, 96, PixelFormats.Pbgra32, null);
        }

        public int[] Pixels { get; private set; }

        public int PixelWidth { get; private set; }

        public int PixelHeight { get; private set; }

        /// <summary>Shows the pixels as they are now.</summary>
        public void Invalidate()
        {
            if (PixelWidth > 0 && PixelHeight > 0)
                _bitmap.WritePixels(new Int32Rect(0, 0, PixelWidth, PixelHeight), Pixels, PixelWidth * 4, 0);
        }

        public static implicit operator ImageSource(WriteableBitmap bitmap)
        {
            return bitmap == null ? null : bitmap._bitmap;
        }
    }
}
