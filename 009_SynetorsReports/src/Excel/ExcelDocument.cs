/*
 * Rendering surface that exports a report to an XLS or XLSX workbook. Initialize must run first:
 * it picks the workbook format and logger from the platform string, creates a workbook with a
 * single worksheet named Report, and builds the layout manager that item renderers use to find
 * cells. Renderers read and update the shared state held here, such as the table flags and spans,
 * the current cell through LayoutManager, and ShapesToAdd, which collects pictures with their
 * z-order. Export saves the workbook to a stream, and the static helpers translate report colors
 * and thicknesses into workbook fills, outlines and border styles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using Synetors.Documents.Excel;
using Synetors.Reports.Controls;
using Synetors.Reports.Engine;
using Synetors.Reports.Instance;
using Synetors.Reports.Logging;

namespace Synetors.Reports.Excel
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [RenderingSurface(ReportVisitor = typeof(NonPagedReportVisitor), Platform = new[] { Excel2003, Excel2007 })]
    internal sealed class ExcelDocument : Document
    {
        #region Fields
        // Platform names that the rendering attributes, here and on the item renderers, use to
        // select this surface.
        internal const String Excel2003 = "XLS";
        internal const String Excel2007 = "XLSX";
        private IEnumerable<EmbeddedImage> _embeddedImages;
        private Boolean _inTable;
        private IBitmapRenderingService _bitmapRenderingService;
        private ILayoutManager _layoutManager;
        #endregion

        #region Properties
        internal IDictionary<Object, Object> RenderedElements { get; set; }
        internal Workbook Workbook { get; set; }
        internal Worksheet ActiveWorksheet { get; set; }
        internal Boolean InTable
        {
            get { return _inTable; }
            // Turning the table flag off clears the table's span lists and the layout manager's
            // current spans; this relies on Initialize having created the layout manager.
            set
            {                                  
                _inTable = value;
                if (!_inTable)
                {
                    TableColumnSpans = null;
                    TableRowSpans = null;
                    _layoutManager.RowSpan = 0;
                    _layoutManager.ColumnSpan = 0;
                }
            }
        }
        internal Report Report { get; set; }
        internal Int32 FirstTableColumn { get; set; }
        internal Int32 FirstTableRow { get; set; }
        internal Int32 RowsToAdd { get; set; }
        internal IList<Int32> TableColumnSpans { get; set; }
        internal IList<Int32> TableRowSpans { get; set; }
        // Pictures waiting to be placed, each with its z-order and an optional action; renderers
        // add to this dictionary rather than writing shapes straight to the worksheet.
        internal IDictionary<WorksheetShape, Tuple<Int32, Action>> ShapesToAdd { get; set; }
        
        internal Boolean InDetailSection { get; set; }
        internal Boolean IsTableBorderColorTransparent { get; set; }
        internal Boolean IsGridLinesTransparent { get; set; }
        internal IBitmapRenderingService BitmapRenderingService { get { return _bitmapRenderingService; } }
        internal ILayoutManager LayoutManager { get { return _layoutManager; } }
        internal IEnumerable<EmbeddedImage> EmbeddedImages { get { return _embeddedImages; } }
        #endregion

        #region Methods

        /// <summary>
        /// Creates the workbook and its worksheet for the specified report.
        /// </summary> 
        public override void Initialize(IBitmapRenderingService bitmapRenderingService, String platform, IReportItemRendererFactory itemRendererFactory, Report report,
                                        IEnumerable<EmbeddedFont> embeddedFonts, IReportExporterEventsNotifier exporterEventsNotifier)
        {
            DataContract.NotNull(report, "report");
            base.Initialize(bitmapRenderingService, platform, itemRendererFactory, report, embeddedFonts, exporterEventsNotifier);
            // Any platform other than XLSX, compared without regard to case, keeps the default
            // format and logs under Excel2003.
            var format = default(WorkbookFormat);
            if (Excel2007.Equals(platform, StringComparison.OrdinalIgnoreCase))
            {                           
                format = WorkbookFormat.Excel2007;               
                Log = LogManager.GetLogger("Engine", "Export", "Excel2007");
            }
            else
            {
                Log = LogManager.GetLogger("Engine", "Export", "Excel2003");
            }

            this.Workbook = new Workbook(format);

            this.RenderedElements = new Dictionary<object, object>();

            this.ActiveWorksheet = Workbook.Worksheets.Add("Report");

            _embeddedImages = report.EmbeddedImages;
            _bitmapRenderingService = bitmapRenderingService;

            _layoutManager = new LayoutManager(this, report)
                             {
                                 RowOffset = 0
                             };


            this.Report = report;
            ShapesToAdd = new Dictionary<WorksheetShape, Tuple<int, Action>>();
        }

        /// <summary>
        /// Exports data in the specified stream.
        /// </summary>                     
        public override void Export(Stream targetStream)
        {
            var exportAction = new Action(() => Workbook.Save(targetStream));

            // The save runs through the UI thread helper rather than directly on the calling
            // thread.
            UiThreadHelper.DoInUiThread(exportAction, ex => ex);
        }

        /// <summary>
        /// Skips items placed at negative coordinates.
        /// </summary> 
        public override RenderResult BeginRender(IRenderableElement element)
        {
            // The element is cast directly, so an element that is not a report item throws an
            // InvalidCastException here.
            var reportItem = (Instance.ReportItem)element;
            if (reportItem.Left < 0 || reportItem.Top < 0)
            {
                return RenderResult.DoNotRender;
            }

            return base.BeginRender(element);
        }
        #endregion

        #region Internal Methods
        internal static System.Drawing.Color GetWinColor(Synetors.Reports.Color color)
        {
            // Parses the model color's value string and copies its alpha and RGB values into a
            // System.Drawing color.
            var parsed = Utilities.ParseColor(color.Value);
            return System.Drawing.Color.FromArgb(parsed.A, parsed.R, parsed.G, parsed.B);
        }

        internal static ShapeOutline GetShapeOutline(Synetors.Reports.Thickness borderThickness, Synetors.Reports.Color modelColor)
        {
            // No outline is produced when every side is thinner than one point or when the color
            // is fully transparent.
            if ((borderThickness.Top.InPoints < 1) &&
                (borderThickness.Left.InPoints < 1) &&
                (borderThickness.Bottom.InPoints < 1) &&
                (borderThickness.Right.InPoints < 1))
            {
                return null;
            }

            System.Drawing.Color color = GetWinColor(modelColor);
            if (color.A == 0)
            {
                return null;
            }

            return ShapeOutline.FromColor(color);
        }

        internal static ShapeFill GetShapeFill(Synetors.Reports.Color modelColor)
        {
            System.Drawing.Color color = GetWinColor(modelColor);
            // A fully transparent color gives no fill (null) rather than a transparent one.
            if (color.A == 0)
            {
                return null;
            }

            return ShapeFill.FromColor(color);
        }

        internal static CellBorderLineStyle GetBorderStyle(Measure measure)
        {
            // Thresholds in points: 1.5 and above gives Thick, 1.0 up to 1.5 gives Medium, 0.1 and
            // below gives None, and anything else gives Thin; e.g. 0.75 gives Thin.
            double value = measure.InPoints;
            if (value >= 1.5)
            {
                return CellBorderLineStyle.Thick;
            }
            if (value >= 1.0)
            {
                return CellBorderLineStyle.Medium;
            }
            if (value <= 0.1)
            {
                return CellBorderLineStyle.None;
            }

            return CellBorderLineStyle.Thin;
        }

        // Delegates to the layout manager for the item's column and column span.
        internal ColumnData GetColumnDataForItem(Instance.ReportItem item)
        {
            return _layoutManager.GetColumnDataForItem(item);
        }

        // Both overrides do nothing on this surface, so placed elements are not recorded.
        internal override void PlaceRenderedElement(Instance.ReportItem item, object element) { }
        internal override void AddToRenderedItems(Instance.ReportItem item, object rendered) { }
        #endregion
    }
}
