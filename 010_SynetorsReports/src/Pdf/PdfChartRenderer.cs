/*
 * Renders a chart item for PDF and XPS output by drawing it to a bitmap and embedding that bitmap
 * as an image. BeginRender rasterises the chart through the document's bitmap rendering service
 * and encodes the result to bytes. It reloads those bytes as a System.Drawing image and wraps that
 * in the document library's Image. AddImage then centres the image inside a placeholder site sized
 * to the chart.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Report;
using Synetors.Reports.Controls;
using Synetors.Reports.Engine;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    using Image = Synetors.Documents.Reports.Graphics.Image;
    [ItemRenderer(Platform = new string[] { "PDF", "XPS" }, ReportItemType = typeof(Chart))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Will be instantiated by MEF")]
    internal sealed class PdfChartRenderer : IReportItemRenderer
    {
        #region IReportItemRenderer Members

        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            PdfDocument pdfDocument = document as PdfDocument;
            Chart chart = element as Chart;

            if (pdfDocument == null || chart == null)
            {
                return RenderResult.RenderFailed;
            }

            // A chart with no width or height has nothing to draw, so it fails before the more
            // costly bitmap rendering.
            if (chart.WidthInPt == 0 || chart.HeightInPt == 0)
            {
                return RenderResult.RenderFailed;
            }

            IBitmapRenderingService renderingService = pdfDocument.BitmapRenderingService;
            var bmpSource = renderingService.Render(chart);
            byte[] imageBytes = EncodingHelper.Encode(bmpSource);

            Image pdfImage;

            using (MemoryStream ms = new MemoryStream(imageBytes))
            {
                var winImage = System.Drawing.Image.FromStream(ms);
                // The second argument is the flag PdfImageRenderer passes as keepAlpha, so the
                // chart bitmap keeps its transparency.
                pdfImage = new Image(winImage, true);

                if (pdfDocument.Platform == "XPS")
                {
                    // XPS output gets a Flate compressor, as PdfImageRenderer also sets for images
                    // it decodes for XPS.
                    pdfImage.Preferences.Compressor = new FlateCompressor();
                }
            }

            ISite targetSite = PdfDocument.AddImagePlaceholder(pdfDocument, chart);

            targetSite.Background = PdfDocument.GetBackground(chart.Background.Value);
            targetSite.Width = new FixedWidth((float)chart.WidthInPt);
            targetSite.Height = new FixedHeight((float)chart.HeightInPt);

            AddImage(chart, targetSite, pdfImage);

            return new RenderResult(targetSite);
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        #endregion

        // Centres the image in the chart's area. Its pixel size is converted to points, and on
        // each axis the offset is half the spare room, or 0 when the image is as large as the area
        // or larger. For a 200pt-wide chart and a 120pt-wide image, left is (200 - 120) / 2 = 40.
        // The image site then takes the image's own size.
        internal static IImage AddImage(Chart chart, ISite targetSite, Image pdfImage)
        {
            var availableWidth = (float)chart.WidthInPt;
            var availableHeight = (float)chart.HeightInPt;

            var pdfWidth = (float)Measure.ConvertTo(pdfImage.Width, Unit.Pixel, Unit.Point);
            var pdfHeight = (float)Measure.ConvertTo(pdfImage.Height, Unit.Pixel, Unit.Point);

            var left = pdfWidth < availableWidth ? (availableWidth - pdfWidth) / 2 : 0;
            var top = pdfHeight < availableHeight ? (availableHeight - pdfHeight) / 2 : 0;

            var imageSite = targetSite.AddImage(pdfImage, left, top);
            imageSite.Height = AutoHeight.Instance;
            imageSite.Width = AutoWidth.Instance;

            return imageSite;
        }
    }
}
