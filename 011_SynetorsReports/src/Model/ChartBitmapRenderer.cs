/*
 * Renders a report item into a bitmap. DataRenderer builds the item's visual on the UI dispatcher,
 * the visual is sized inside a shared Viewbox, and WriteableBitmap captures it. The calling thread
 * blocks until that dispatcher work signals completion and then returns the captured image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Synetors.Models.Data;
using Synetors.Models.Presentation;
using Synetors.Reports.Instance;
using System.Windows.Media.Imaging;
using System.Threading;

namespace Synetors.Reports.Model
{
    using ReportItem = Synetors.Reports.Instance.ReportItem;
    internal class ChartBitmapRenderer : IModelBitmapRenderer, IDisposable
    {
        private readonly Viewbox _viewbox;
        private readonly RenderSettings _renderSettings;
        private readonly DataRenderer _dataRenderer;
        public ChartBitmapRenderer(Viewbox viewbox, DataRenderer dataRenderer)
        {
            _viewbox = viewbox;
            _dataRenderer = dataRenderer;
            _renderSettings = new RenderSettings()
            {
                StoreMappings = true
            };
        }

        public System.Windows.Media.Imaging.BitmapSource Render(ReportItem item)
        {
            var width = item.WidthInPx;
            var height = item.HeightInPx;

            BitmapSource result = null;

            // Set by the dispatcher delegate. The WaitOne below blocks the caller until then, so
            // Render must be called from a thread other than the dispatcher's, or the queued work
            // could never start.
            ManualResetEvent writeToBitmap = new ManualResetEvent(false);

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var renderedObject = _dataRenderer.Render(item, null, _renderSettings);

                FrameworkElement fe = (FrameworkElement)renderedObject.Representation;
                // The single Viewbox is reused by every call, and each call replaces its previous
                // child.
                _viewbox.Child = fe;
                _viewbox.Width = width;
                _viewbox.Height = height;

                // Measure, Arrange and UpdateLayout give the element its final width-by-height
                // layout before it is captured into the bitmap.
                fe.Measure(new Size(width, height));
                fe.Arrange(new Rect(0, 0, width, height));
                fe.UpdateLayout();

                result = new WriteableBitmap(fe, null);

                writeToBitmap.Set();
            });
            writeToBitmap.WaitOne();
            return result;
        }



        public void Dispose()
        {
        }
    }
}
