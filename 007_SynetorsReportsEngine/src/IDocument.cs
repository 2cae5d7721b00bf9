using System.Collections.Generic;
using System.IO;

using Synetors.Reports.Instance;
using Synetors.Reports.Controls;

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// A base for any classes that want to act as a report renderer
	/// </summary>
	internal interface IDocument : IRenderableElementRenderer
	{
		/// <summary>
		/// Sets the environment of the engine.
		/// </summary>
		/// <param name="bitmapRenderingService">Allows conversion of bitmaps to a byte array.</param>
		/// <param name="itemRendererFactory">Creates renderers suited for rendering of each report item type.</param>
		/// <param name="report">Report being processed</param>
		/// <param name="embeddedFonts">An enumeration of all embedded fonts for the whole report</param>
		void Initialize(IBitmapRenderingService bitmapRenderingService,
			string platform, IReportItemRendererFactory itemRendererFactory, Report report, 
			IEnumerable<EmbeddedFont> embeddedFonts, IReportExporterEventsNotifier exporterEventsNotifier);

		/// <summary>
		/// Exports the results of the rendering process to the stream specified.
		/// </summary>
		/// <param name="targetStream">Where to export to</param>
		void Export(Stream targetStream);
    }
}
