/*
 * Contract for exporting report output to a stream in a named rendering format, given embedded
 * fonts and a total page count.
 */
using System.IO;

using Synetors.Reports.Controls;


namespace Synetors.Reports.Engine
{
    internal interface IReportExporter
    {
        /// <summary>
        /// The overload that takes a callback returns an IReportExporter, which is the type
        /// CancelExport accepts.
        /// </summary>
        IReportExporter Export(IBitmapRenderingService bitmapRenderingService, 
			Stream targetStream, string renderingFormat, ExportCallback callback,
			System.Collections.Generic.IEnumerable<EmbeddedFont> embeddedFonts, 
			int totalPages);

        void Export(IBitmapRenderingService bitmapRenderingService, Stream targetStream, 
			string renderingFormat, System.Collections.Generic.IEnumerable<EmbeddedFont> embeddedFonts, int totalPages);

        void CancelExport(IReportExporter exporter);
    }
}
