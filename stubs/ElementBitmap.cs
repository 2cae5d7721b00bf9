// Stand-in for Silverlight's WriteableBitmap(UIElement element, Transform transform), which takes a
// picture of an element as it is laid out. WPF's WriteableBitmap has no such constructor: this
// one renders the element into a RenderTargetBitmap at 96 dpi and converts to that BitmapSource.
// It stands in the namespace Synetors so that the suite's code (which names WriteableBitmap
// there) finds it before WPF's class; the chart series' own stand-in stays in theirs.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Synetors
{
    internal sealed class WriteableBitmap
    {
        private readonly BitmapSource _bitmap;

        public WriteableBitmap(UIElement element, Transform transform)
        {
            var size = element.RenderSize;
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(size.Width)), Math.Max(1, (int)Math.Ceiling(size.Height)), 96, 96, PixelFormats.Pbgra32);
            if (transform == null)
            {
                bitmap.Render(element);
            }
            else
            {
                var visual = new DrawingVisual();
                using (var context = visual.RenderOpen())
                {
                    context.PushTransform(transform);
                    context.DrawRectangle(new VisualBrush(element), null, new Rect(size));
                }
                bitmap.Render(visual);
            }
            bitmap.Freeze();
            _bitmap = bitmap;
        }

        public static implicit operator BitmapSource(WriteableBitmap bitmap)
        {
            return bitmap == null ? null : bitmap._bitmap;
        }
    }
}
