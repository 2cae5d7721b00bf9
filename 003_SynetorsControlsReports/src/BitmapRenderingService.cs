/*
 * Renders report items to bitmaps by borrowing one child Viewbox from an IViewboxFactory and
 * passing it to a renderer picked by the item's type. The constructor gets the viewbox on the UI
 * thread and throws if there is no factory or no viewbox. Render checks the factory's
 * IsVisualReady both before and after drawing, and disposes the renderer whether or not drawing
 * succeeded. Dispose hands the viewbox back to the factory once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Synetors.Models.Presentation;
using Synetors.Reports;
using Synetors.Reports.Controls;
using Synetors.Reports.Instance;
using Synetors.Reports.Model;

using Chart = Synetors.Reports.Instance.Chart;
using ReportItem = Synetors.Reports.Instance.ReportItem;
namespace Synetors.Controls.Reports
{
    internal class BitmapRenderingService : IBitmapRenderingService, IDisposable
    {
        private readonly object _lock = new object();
        private readonly Viewbox _viewbox;
        private readonly IViewboxFactory _viewboxFactory;
        private bool _disposed;
        private readonly DataRenderer _dataRenderer;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Called before exiting method")]
        public BitmapRenderingService(IViewboxFactory viewboxFactory)
        {
            if (viewboxFactory == null)
                throw new ReportViewerException(SR.ControlNotInVisualTreeErrorMsg);

            this._viewboxFactory = viewboxFactory;

            // The viewbox is obtained through the UI thread helper; a null result is reported as
            // the control not being in the visual tree.
            this._viewbox = UiThreadHelper.EvaluateInUiThread(() => this._viewboxFactory.GetChildViewbox(), ex => ex);
            if (this._viewbox == null)
                throw new ReportViewerException(SR.ControlNotInVisualTreeErrorMsg);

            this._dataRenderer = new DataRenderer();
            this._dataRenderer.AddStyles(ViewerBindings.DataTypeInstance);

            // Only Chart items get a dedicated renderer here; any other type falls back to
            // DefaultBitmapRenderer in Render.
            this.Renderers[typeof(Chart)] = vb => new ChartBitmapRenderer(vb, this._dataRenderer);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Called before exiting method")]
        public BitmapSource Render(ReportItem item)
        {
            DataContract.NotNull(item, "item");
            Func<Viewbox, IModelBitmapRenderer> createRendererFunc;

            // The lookup uses the exact runtime type, so a subclass of Chart would not match the
            // Chart entry and would get the default renderer.
            if (!this.Renderers.TryGetValue(item.GetType(), out createRendererFunc))
                createRendererFunc = vb => new DefaultBitmapRenderer(vb, this._dataRenderer);

            IModelBitmapRenderer renderer = null;
            try
            {
                // Checking before the renderer is created avoids drawing into a viewbox whose root
                // has already been unloaded.
                if (!this._viewboxFactory.IsVisualReady)
                {
                    throw new ReportViewerException(SR.ControlNotInVisualTreeErrorMsg);
                }
                renderer = createRendererFunc(this._viewbox);

                var image = renderer.Render(item);
                if (!this._viewboxFactory.IsVisualReady)
                {
                    // Image may or may not have gotten rendered correctly,
                    // but if the visual tree was changed, we can't trust the output
                    throw new ReportViewerException(SR.ControlNotInVisualTreeErrorMsg);
                }
                return image;
            }
            finally
            {
                // This runs on every exit path; if the check at the top threw, renderer is still
                // null and nothing is disposed. The shared viewbox itself is kept until Dispose.
                var disposable = renderer as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Dispatcher of UI thread will be used.
        /// </summary>
        public bool RequiresUiThread
        {
            get { return true; }
        }

        private IDictionary<Type, Func<Viewbox, IModelBitmapRenderer>> _renderers;
        
        /// <summary>
        /// The lock covers only the lazy creation of the dictionary; later reads and writes to it
        /// are not locked.
        /// </summary>
        private IDictionary<Type, Func<Viewbox, IModelBitmapRenderer>> Renderers
        {
            get
            {
                lock (this._lock)
                    return this._renderers ?? (this._renderers = new Dictionary<Type, Func<Viewbox, IModelBitmapRenderer>>());
            }
        }

        public void Dispose()
        {
            lock (this._lock)
            {
                // A second Dispose returns here, so the viewbox is released only once.
                if (this._disposed)
                    return;
                this._disposed = true;
                // The viewbox is removed from the factory's panel on the UI thread while _lock is
                // still held.
                UiThreadHelper.DoInUiThread(() => this._viewboxFactory.ReleaseViewbox(this._viewbox), ex => ex);
            }
        }
    }
}
