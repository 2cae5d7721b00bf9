/*
 * Renders a chart instance into an Excel document as a PNG picture placed over the current cell or
 * merged region. BeginRender rasterizes the chart through the document's bitmap rendering service
 * and sizes the picture to the cell's bounds. It then queues the picture in ShapesToAdd with the
 * chart's ZIndex instead of adding it to the worksheet directly. On success both methods return
 * DoNotRender.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Imaging;
using Synetors.Documents.Excel;
using Synetors.Imaging;
using Synetors.Reports.Controls;
using Synetors.Reports.Engine;
using Synetors.Reports.Instance;
namespace Synetors.Reports.Excel
{    
    [ItemRenderer(ReportItemType = typeof(Instance.Chart), Platform = new[] { ExcelDocument.Excel2003, ExcelDocument.Excel2007 })]
    internal class ExcelChartRenderer : IReportItemRenderer
    {                                                     
        public RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            ExcelDocument excelDocument = document as ExcelDocument;
            Instance.Chart chart = element as Instance.Chart;

            // Fails when the target is not an Excel document or the element is not a chart.
            if (excelDocument == null || chart == null)
            {
                return RenderResult.RenderFailed;
            }
            IBitmapRenderingService bitmapRenderingService = excelDocument.BitmapRenderingService;

            BitmapSource bitmapSource = bitmapRenderingService.Render(chart);
            WorksheetImage worksheetImage = Encode(bitmapSource);
            if (worksheetImage == null)
            {
                return RenderResult.RenderFailed;
            }

            // Outside a table, the layout manager first moves the current cell to the chart's
            // position; inside a table, the current cell is used as it is.
            if (!excelDocument.InTable)
            {
                excelDocument.LayoutManager.AdjustCellPosition(chart);
            }

			// When the current cell belongs to a merged region, the picture covers the whole
			// region, and the region is unmerged afterwards.
			if (excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion != null)
			{
				worksheetImage.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.AssociatedMergedCellsRegion.GetBoundsInTwips());
				excelDocument.LayoutManager.UnmergeRegion();
			}
			else
			{
				worksheetImage.SetBoundsInTwips(excelDocument.ActiveWorksheet, excelDocument.LayoutManager.CurrentCell.GetBoundsInTwips());
			}

			// The picture gets the chart's background as its fill and no outline.
			worksheetImage.Fill = ExcelDocument.GetShapeFill(chart.Background);
			worksheetImage.Outline = null;
			excelDocument.ShapesToAdd.Add(worksheetImage, new Tuple<int, Action>(chart.ZIndex, null));

            return RenderResult.DoNotRender;
        }

        public RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element)
        {
            return RenderResult.DoNotRender;
        }

        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body", Justification = "FluxCore API expects the input in this way")]
        private static WorksheetImage Encode(BitmapSource bitmap)
        {
            // Encodes as PNG with no extra encoding properties.
            return new WorksheetImage(bitmap, new PngImageEncoder(), new List<EncodingProperty>(0));
        }
    }
}
