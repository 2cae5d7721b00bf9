using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine {
	/// <summary>
	/// A base for any classes that want to act as a report renderer
	/// </summary>
	internal abstract class Document : IDocument
	{
		#region IDocument 
		/// <summary>
		/// Gets or sets the logger object to be used.
		/// </summary>
		internal Logging.ILogger Log { get; set; } 

		/// <summary>
		/// Gets or sets the object responsible for creation of the report item renderer objects
		/// </summary>
		internal IReportItemRendererFactory ItemFactory { get; set; }

		/// <summary>
		/// An enumeration of all embedded fonts for the whole report
		/// </summary>
		internal IEnumerable<EmbeddedFont> EmbeddedFonts { get; private set; }

		/// <summary>
		/// Exports the results of the rendering process to the stream specified.
		/// </summary>
		/// <param name="targetStream">Where to export to</param>
		public abstract void Export(Stream targetStream);

		#endregion

		#region IReportItemRenderer

		/// <summary>
		/// Prepares for the report item rendering process.
		/// </summary>
		/// <param name="element">Element being rendered (as read from the model).</param>
		/// <returns>
		/// An object constructed during the rendering of the item that will become a child of the object
		/// holding the renderer of the container of the item being rendered.
		/// </returns>		
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Export must be able to continue despite individual render failures")]
		public virtual RenderResult BeginRender(IRenderableElement element)
		{
			// Any exception from the factory, the item renderer or the two abstract hooks is
			// rethrown as an engine error, so callers see one error type.
			try
			{
				IReportItemRenderer itemRenderer = ItemFactory.GetRenderer(element);

				// A missing renderer yields RenderFailed instead of throwing, so such elements are
				// reported as failed and never added or placed.
				RenderResult result = itemRenderer != null ? itemRenderer.BeginRender(this, element) : RenderResult.RenderFailed;

				// Elements that are not report items pass a null item to the hooks below;
				// implementations must accept that.
				var item = element as Instance.ReportItem;
				// Adding to the rendered items comes before placing, so the object is already
				// recorded when it is positioned.
				if (result.IsSuccessful && result.AddToRendered)
				{
					AddToRenderedItems(item, result.ObjectToAdd);
					PlaceRenderedElement(item, result.ObjectToAdd);
				}

				return result;
			}
			catch (Exception ex)
			{
				// The original exception is kept as the inner exception and in the attached
				// catastrophic error.
				throw GetExporterError(ex);
			}
		}
		
		/// <summary>
		/// Called after AddToRenderedItems for each successful result that asks to be added; item
		/// may be null.
		/// </summary>
		internal abstract void PlaceRenderedElement(Instance.ReportItem item, object element);

		internal abstract void AddToRenderedItems(Instance.ReportItem item, object rendered);

		/// <summary>
		/// Finishes the rendering of the report element.
		/// </summary>
		/// <param name="element">Element being rendered (as read from the model).</param>
		/// <returns>
		/// A RenderResult object that informs the pipeline about how rendering of the element finished.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Export must be able to continue despite individual render failures")]
		public virtual RenderResult EndRender(IRenderableElement element)
		{
			try
			{
				IReportItemRenderer itemRenderer = ItemFactory.GetRenderer(element);

				// EndRender has no add or place step; only the renderer's result is passed on.
				RenderResult result = itemRenderer != null ? itemRenderer.EndRender(this, element) : RenderResult.RenderFailed;

				return result;
			}
			catch (Exception ex)
			{
				throw GetExporterError(ex);
			}
		}
		
		#endregion

		/// <summary>
		/// Sets the environment of the engine.
		/// </summary>
		/// <param name="bitmapRenderingService">Allows conversion of bitmaps to a byte array.</param>
		/// <param name="platform">The platform the exporting is done on.</param>
		/// <param name="itemRendererFactory">Creates renderers suited for rendering of each report item type.</param>
		/// <param name="report">Report being processed</param>
		/// <param name="embeddedFonts">An enumeration of all embedded fonts for the whole report</param>
		/// <param name="exporterEventsNotifier">An object that will inform any listeners for significant
		/// exporting processes.</param>
		public virtual void Initialize(Synetors.Reports.Controls.IBitmapRenderingService bitmapRenderingService,
			string platform, IReportItemRendererFactory itemRendererFactory,
			Report report, IEnumerable<EmbeddedFont> embeddedFonts,
			IReportExporterEventsNotifier exporterEventsNotifier)
		{
			// Platform, report and bitmap service are accepted but not stored here; overrides that
			// need them must keep them.
			ItemFactory = itemRendererFactory;

			// Stored as given, without copying; a lazy sequence is enumerated again on every use.
			EmbeddedFonts = embeddedFonts;

			ExporterEventsNotifier = exporterEventsNotifier;
		}

		protected IReportExporterEventsNotifier ExporterEventsNotifier { get; set; }

		private static InternalEngineException GetExporterError(Exception ex)
		{
			// Every wrapped failure carries the same message and is marked Catastrophic, whatever
			// the cause.
			var exception = new InternalEngineException(SR.ExporterErrorMsg, ex);

			exception.AddError(new ExporterEngineError(ex, ErrorSeverity.Catastrophic));

			return exception;
		}
	}
}
