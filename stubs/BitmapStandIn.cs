// Stand-in for the members of Silverlight's WriteableBitmap and BitmapImage that WPF's lack, as
// 009's Excel image renderer uses them: WriteableBitmap.Pixels (premultiplied ARGB, row by row),
// Render(UIElement, Transform) (draws the element over the bitmap's pixels), Invalidate() (shows the
// pixels in the bitmap), and BitmapImage.SetSource(Stream). They are extension members on WPF's
// types (Pbgra32 has the same pixel layout), in namespace System because the caller names the
// imaging namespace only through an alias. WPF is not there on Mono: this runs with WPF alone.
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System
{
    public static class BitmapStandIn
    {
        private static readonly ConditionalWeakTable<WriteableBitmap, int[]> pixels = new ConditionalWeakTable<WriteableBitmap, int[]>();

        extension(WriteableBitmap bitmap)
        {
            /// <summary>The bitmap's pixels, read from it when first asked for.</summary>
            public int[] Pixels
            {
                get { return pixels.GetValue(bitmap, ReadPixels); }
            }

            /// <summary>Draws the element, under the transform, over the pixels.</summary>
            public void Render(UIElement element, Transform transform)
            {
                int width = bitmap.PixelWidth, height = bitmap.PixelHeight;
                var target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                var current = BitmapSource.Create(width, height, 96, 96, PixelFormats.Pbgra32, null, bitmap.Pixels, width * 4);
                var background = new DrawingVisual();
                using (var context = background.RenderOpen())
                    context.DrawImage(current, new Rect(0, 0, width, height));
                target.Render(background);
                var container = new ContainerVisual { Transform = transform };
                container.Children.Add(element);
                target.Render(container);
                container.Children.Remove(element);
                target.CopyPixels(bitmap.Pixels, width * 4, 0);
            }

            /// <summary>Shows the pixels as they are now.</summary>
            public void Invalidate()
            {
                bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), bitmap.Pixels, bitmap.PixelWidth * 4, 0);
            }
        }

        extension(BitmapImage image)
        {
            /// <summary>Loads the image from the stream at once.</summary>
            public void SetSource(Stream stream)
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
        }

        private static int[] ReadPixels(WriteableBitmap bitmap)
        {
            var result = new int[bitmap.PixelWidth * bitmap.PixelHeight];
            new FormatConvertedBitmap(bitmap, PixelFormats.Pbgra32, null, 0).CopyPixels(result, bitmap.PixelWidth * 4, 0);
            return result;
        }
    }
}
