using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Synetors.Models.Presentation;
using Synetors.Reports;
using Synetors.Reports.Instance;
using Synetors.Reports.Model;
using WriteableBitmap = System.Windows.Media.Imaging.WriteableBitmap;
using ReportItem = Synetors.Reports.Instance.ReportItem;

namespace Synetors.Controls.Reports
{
	/// <summary>
	/// Renders a <see cref="ReportItem"/> into a bitmap.
	/// </summary>
	internal class DefaultBitmapRenderer : IModelBitmapRenderer
	{
		/// <summary>
		/// This is in milliseconds. When it runs out, the bitmap is captured anyway, whatever state
		/// the layout is in.
		/// </summary>
		private const Int32 RenderTimeout = 1000;
		private readonly System.Windows.Controls.Viewbox _viewbox;
		private readonly AutoResetEvent _doneRendering;
		private readonly RenderSettings _renderSettings;
		private readonly DataRenderer _dataRenderer;

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultBitmapRenderer"/> class.
		/// </summary>
		/// <param name="viewbox">The viewbox.</param>
		/// <param name="dataRenderer">Renders <see cref="Synetors.Models.Data.DataObject"/> into <see cref="Synetors.Models.Presentation.RenderedObject"/></param>
		public DefaultBitmapRenderer(System.Windows.Controls.Viewbox viewbox, DataRenderer dataRenderer)
		{
			this._dataRenderer = dataRenderer;
			this._viewbox = viewbox;
			this._doneRendering = new AutoResetEvent(false);
			this._renderSettings = new RenderSettings() { StoreMappings = true };
		}

		#region IModelBitmapRenderer Members

		/// <summary>
		/// Renders the specified data object into a <see cref="BitmapSource"/>.
		/// </summary>
		/// <param name="item">The data object.</param>
		/// <returns>The <see cref="BitmapSource"/>.</returns>
		public BitmapSource Render(ReportItem item)
		{
			DataContract.NotNull(item, "item");

			// The sizes are read here so the UI-thread delegate uses fixed values.
			Double width = item.WidthInPx;
			Double height = item.HeightInPx;

			FrameworkElement element = null;

			UiThreadHelper.DoInUiThread(() =>
				{
					var renderedObject = this._dataRenderer.Render(item, null, this._renderSettings);
					element = (FrameworkElement)renderedObject.Representation;
					this._viewbox.Child = element;
					this._viewbox.Width = width;
					this._viewbox.Height = height;
					element.Measure(new Size(width, height));
					element.Arrange(new Rect(0, 0, width, height));
					element.UpdateLayout();
					// The handler is attached after the forced layout, so the next layout pass
					// releases the wait below.
					element.LayoutUpdated += this.LayoutUpdated;
				},
				ex => ex);

			// The result is ignored. A timeout still goes on to the capture.
			this._doneRendering.WaitOne(RenderTimeout);

			BitmapSource result = null;
			UiThreadHelper.DoInUiThread(() =>
				{
					// The handler is detached before the capture so later layout passes do not
					// signal the event for the next item.
					element.LayoutUpdated -= this.LayoutUpdated;
					result = new WriteableBitmap(element, null);
				},
				ex => ex);

			return result;
		}

		#endregion // IModelBitmapRenderer Members

		#region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// After this the wait handle is closed, so Render must not be called again.
			this._doneRendering.Close();
		}

		#endregion // IDisposable Members

		#region Private

		private void LayoutUpdated(Object sender, EventArgs e)
		{
			this._doneRendering.Set();
		}

		#endregion // Private
	}
}
