/*
 * Gathers the PDF or XPS output of a paged report run. Initialize creates an empty target report,
 * a map from report items to the objects rendered for them, and a logger. The item renderers then
 * fill the target report through shared state: the current section, the current root site, the
 * grid columns and the column counter. Export finally publishes the report in the format picked by
 * the stored platform string. Static helpers turn report-model values into the document library's
 * types, place images, placeholders and rules, and resolve fonts from the embedded fonts.
 * Initialize must run before any rendering or Export, because until then the report, the maps and
 * the logger are null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Report;
using Synetors.Documents.Reports.Report.Section;
using Synetors.Documents.Reports.Report.Text;
using Synetors.Documents.Reports.Report.Grid;
using Synetors.Reports.Engine;
using Synetors.Collections;
using Synetors.Reports.Controls;
using Synetors.Reports.Logging;

namespace Synetors.Reports.Pdf
{
    using Synetors.Reports.Instance;
    using Font = Synetors.Documents.Reports.Graphics.Font;
    using FontStyle = Synetors.Documents.Reports.Graphics.FontStyle;
    using Color = Synetors.Documents.Reports.Graphics.Color;
    using Image = Synetors.Documents.Reports.Graphics.Image;
    /// <summary>
    /// Document for XPS and PDF.
    /// </summary>
    [RenderingSurface(Platform = new[] { PdfDocument.Pdf, PdfDocument.Xps }, ReportVisitor = typeof(PagedReportVisitor))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Will be instantiated by MEF")]
    internal sealed class PdfDocument : Document
    {
        // Platform identifiers, also listed in the renderers' attributes; Export, GetFontWithStyle
        // and the logger choice compare them case-sensitively against the platform passed to
        // Initialize.
        internal const string Pdf = "PDF";
        internal const string Xps = "XPS";
        private IEnumerable<EmbeddedImage> _embeddedImages;
        private string _platform;
        private IBitmapRenderingService _bitmapRenderingService;

        #region Properties
        // Maps a report item to the library object made for it. The table renderer stores a row
        // under its TableRecord, and AddImage, AddImagePlaceholder and AddRule look up an item's
        // parent here to find a grid cell.
        internal Dictionary<object, object> RenderedElements { get; set; }
        // Refilled for each table by the table renderer, with one column per table column when the
        // count of column widths matches the column count.
        internal IGridColumn[] Columns { get; set; }
        // Reset to 0 for each table and each record, and incremented once per record field.
        internal int CurrentColumn { get; set; }
        // Set together with CurrentRoot by the section renderer; items whose Parent is this
        // section are placed on CurrentRoot at their own point coordinates.
        internal Section CurrentSection { get; set; }
        internal ISite CurrentRoot { get; set; }
        internal Dictionary<string, Image> LoadedImages { get; set; }
        // Replaced for each page by the page renderer, which adds a new section to PdfReport and
        // sets its page size.
        internal ISection Section { get; set; }
        // Created in Initialize, filled by the renderers and written out by Export.
        internal Synetors.Documents.Reports.Report.Report PdfReport { get; set; }
        // Read-only view of the platform string stored by Initialize.
        internal string Platform
        {
            get { return _platform; }
        }

        /// <summary>
        /// Gets or sets a value indicating SectionRoot.
        /// </summary>
        public ISite SectionRoot { get; set; }

        public IEnumerable<EmbeddedImage> EmbeddedImages
        {
            get { return _embeddedImages; }
        }

        internal IBitmapRenderingService BitmapRenderingService
        {
            get { return _bitmapRenderingService; }
        }
        #endregion Properties

        /// <overloads> 
        /// <summary>
        /// Exports the report to a specified stream.
        /// </summary>
        /// <param name="targetStream">Target stream to which the output is to be exported.</param>
        /// <remarks>This method should export actual report that resulted from running the IReportVisitor object created by <see cref="ReportVisitor"/>.</remarks>
        /// </overloads>
        /// <seealso cref="Engine.Document"/>
        /// <seealso cref="IReportItemRenderer"/>
        /// <seealso cref="ReportVisitor"/>
        #region Document Overrides

        /// <summary>
        /// Exports the report to a specified stream.
        /// </summary>
        /// <param name="targetStream">Target stream to which the output is to be exported.</param>
        /// <remarks>This method should export actual report that resulted from running the IReportVisitor object created by <see cref="ReportVisitor"/>.</remarks>
        /// <exception cref="ArgumentNullException"><paramref name="targetStream"/> is null.</exception>
        public override void Export(Stream targetStream)
        {
            // Checked before publishing, so a null stream fails here and not inside the library.
            DataContract.NotNull(targetStream, "targetStream");

            // Only the exact Xps string selects XPS; every other platform value publishes PDF.
            PdfReport.Publish(targetStream, _platform == Xps ? Documents.Reports.Report.FileFormat.XPS : Documents.Reports.Report.FileFormat.PDF);
        }

        /// <summary>
        /// Initializes the report rendering.
        /// </summary>
        /// <param name="bitmapRenderingService">Bitmap rendering service for controls.</param>
        /// <param name="platform">The platform that is associated with this report.</param>
        /// <param name="itemRendererFactory">Report element or report item renderer factory.</param>
        /// <param name="report">Report with which this document is associated.</param>
        /// <param name="embeddedFonts">Embedded fonts for export.</param>
        /// <param name="exporterEventsNotifier">The notifier for the exporter's events</param>
        public override void Initialize(IBitmapRenderingService bitmapRenderingService, string platform, IReportItemRendererFactory itemRendererFactory, Report report, IEnumerable<EmbeddedFont> embeddedFonts, IReportExporterEventsNotifier exporterEventsNotifier)
        {
            // Checked before the base call because report.EmbeddedImages is read further down.
            DataContract.NotNull(report, "report");

            base.Initialize(bitmapRenderingService, platform, itemRendererFactory, report, embeddedFonts, exporterEventsNotifier);

            this.PdfReport = new Synetors.Documents.Reports.Report.Report();
            this.RenderedElements = new Dictionary<object, object>();
            this.LoadedImages = new Dictionary<string, Image>();

            // The logger category ends in Pdf only for the exact Pdf string; any other platform
            // logs under Xps.
            this.Log = LogManager.GetLogger(new[] { "Engine", "Export", platform == Pdf ? "Pdf" : "Xps" });

            _platform = platform;
            _embeddedImages = report.EmbeddedImages;
            _bitmapRenderingService = bitmapRenderingService;
        }

        #endregion

        /// <overloads>
        /// <summary>
        /// Conversion of types defined in the report model and application model.
        /// </summary>
        /// </overloads>
        #region Conversions
        internal static void SetPadding(Paddings paddings, Thickness padding)
        {
            // Each side is converted to points and narrowed to float, the unit and type the
            // library's paddings take.
            paddings.Left = (float)padding.Left.InPoints;
            paddings.Top = (float)padding.Top.InPoints;
            paddings.Right = (float)padding.Right.InPoints;
            paddings.Bottom = (float)padding.Bottom.InPoints;
        }

        internal static Brush GetBrush(string aColor)
        {
            Color color = GetColor(aColor);
            if (color != null)
            {
                return new SolidColorBrush(color);
            }
            else
            {
                return null;
            }
        }

        internal static Pen GetPen(string color, float width, LineStyle lineStyle)
        {
            var colorValue = GetColor(color);
            var dashStyle = GetDashStyle(lineStyle);
            // The dash style comes from GetDashStyle, so an unlisted line style draws solid.
            return new Pen(colorValue, width, dashStyle);
        }

        internal static Alignment GetVerticalAlignment(VerticalAlign verticalAlign)
        {
            switch (verticalAlign)
            {
                case VerticalAlign.Top:
                    return Alignment.Top;

                case VerticalAlign.Middle:
                    return Alignment.Middle;

                case VerticalAlign.Bottom:
                    return Alignment.Bottom;

                // Any vertical alignment not listed above falls back to Top.
                default: return Alignment.Top;
            }
        }

        internal static Alignment GetHorizontalAlignment(TextAlign horizontalAlign)
        {
            switch (horizontalAlign)
            {
                case TextAlign.Left:
                    return Alignment.Left;

                case TextAlign.Center:
                    return Alignment.Center;

                case TextAlign.Right:
                    return Alignment.Right;

                // Any text alignment not listed above falls back to Left.
                default: return Alignment.Left;
            }
        }

        internal static DashStyle GetDashStyle(LineStyle lineStyle)
        {
            switch (lineStyle)
            {
                case LineStyle.Solid:
                    return DashStyle.Solid;
                case LineStyle.Dash:
                    return DashStyle.Dash;
                case LineStyle.Dot:
                    return DashStyle.Dot;
                case LineStyle.DashDot:
                    return DashStyle.DashDot;
                case LineStyle.DashDotDot:
                    return DashStyle.DashDotDot;
                // Any line style not listed above falls back to Solid.
                default: return DashStyle.Solid;
            }
        }

        internal static Background GetBackground(string aColor)
        {
            Color color = GetColor(aColor);
            if (color != null)
            {
                return new Background(color);
            }
            else
            {
                return null;
            }
        }

        internal static IImage AddImage(PdfDocument pdfDocument, ReportItem item, Image pdfImage)
        {
            IImage newImage;
            // An item that sits directly in the current section goes on the current root at its
            // absolute position. Otherwise it goes into a new site of the grid cell recorded for
            // its parent, or onto the current root when no cell was recorded.
            if (item.Parent == pdfDocument.CurrentSection)
            {
                newImage = pdfDocument.CurrentRoot.AddImage(pdfImage, (float)item.PositionXInPt, (float)item.PositionYInPt);
            }
            else
            {
                Object cell;
                IGridCell tableCell = null;
                // The null check comes first because Dictionary throws on a null key; a parent
                // recorded as something other than a cell, such as a grid row, leaves tableCell
                // null.
                if (item.Parent != null && pdfDocument.RenderedElements.TryGetValue(item.Parent, out cell))
                {
                    tableCell = cell as IGridCell;
                }

                if (tableCell == null)
                {
                    newImage = pdfDocument.CurrentRoot.AddImage(pdfImage, (float)item.PositionXInPt, (float)item.PositionYInPt);
                }
                else
                {
                    // item could have another parent
                    newImage = tableCell.AddSite().AddImage(pdfImage, (float)item.PositionXInPt, (float)item.PositionYInPt);
                }
            }

            return newImage;
        }

        // Follows the same placement rule as AddImage, except that inside a grid cell the
        // placeholder sits at 0,0 of a new cell site and ignores the item's coordinates.
        internal static ISite AddImagePlaceholder(PdfDocument pdfDocument, ReportItem item)
        {
            ISite siteToInitialize;
            if (item.Parent == pdfDocument.CurrentSection)
            {
                siteToInitialize = pdfDocument.CurrentRoot.AddSite((float)item.PositionXInPt, (float)item.PositionYInPt);
            }
            else
            {
                Object cell;
                IGridCell tableCell = null;
                if (item.Parent != null && pdfDocument.RenderedElements.TryGetValue(item.Parent, out cell))
                {
                    tableCell = cell as IGridCell;
                }

                if (tableCell == null)
                {
                    siteToInitialize = pdfDocument.CurrentRoot.AddSite((float)item.PositionXInPt, (float)item.PositionYInPt);
                }
                else
                {
                    // item could have another parent
                    siteToInitialize = tableCell.AddSite().AddSite(0, 0);
                }
            }

            return siteToInitialize;
        }

        internal static IRule AddRule(PdfDocument pdfDocument, ReportItem item)
        {
            IRule rule;

            // Follows the same placement rule as AddImage; inside a grid cell the rule keeps the
            // item's coordinates relative to the new cell site.
            if (item.Parent == pdfDocument.CurrentSection)
            {
                rule = pdfDocument.CurrentRoot.AddRule(
                    (float)item.PositionXInPt,
                    (float)item.PositionYInPt);
            }
            else
            {
                Object cell;
                IGridCell tableCell = null;
                if (item.Parent != null && pdfDocument.RenderedElements.TryGetValue(item.Parent, out cell))
                {
                    tableCell = cell as IGridCell;
                }

                if (tableCell == null)
                {
                    rule = pdfDocument.CurrentRoot.AddRule((float)item.PositionXInPt,
                                                           (float)item.PositionYInPt);
                }
                else
                {
                    rule = tableCell.AddSite().AddRule((float)item.PositionXInPt,
                                                       (float)item.PositionYInPt);
                }
            }

            return rule;
        }

        internal static Border GetBorder(Measure width, Reports.Color color)
        {
            // A zero or negative width yields null, and the table renderers keep the existing
            // border through `??`. For example, a width of 0 leaves the library's default border
            // in place.
            if (width.Value > 0)
            {
                return new Border(new Pen(GetColor(color.Value),
                                          (float)width.InPoints));
            }
            else
            {
                return null;
            }
        }

        internal static Border GetDoubledBorder(Measure width, Reports.Color color)
        {
            // Used for the table's outer borders: a 1.5 pt thickness becomes a 3 pt pen.
            return GetBorder(GetDoubledMeasure(width), color);
        }

        internal static Measure GetDoubledMeasure(Measure measure)
        {
            // Only the value is doubled and the unit is kept, so conversion to points happens
            // afterwards in GetBorder.
            return new Measure(measure.Value * 2d, measure.Unit);
        }

        internal static Color GetColor(string aColor)
        {
            // Takes the alpha, red, green and blue components from Utilities.ParseColor and copies
            // them into the library color in that order.
            var colorValue = Utilities.ParseColor(aColor);

            return new Color(colorValue.A, colorValue.R, colorValue.G, colorValue.B);
        }

        // TryResolveFont may lower fontWeight and fontStyle through ref to the variant it actually
        // found, and the style flags below use those adjusted values. When no embedded data is
        // found, XPS uses Verdana and PDF uses the family name without data. Any exception while
        // resolving or constructing the font falls back to Verdana.
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "It's like that to be SL compatible")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We need it to be able to fall back to the default font on SL if there are any problems while embedding/referencing the font")]
        internal Font GetFontWithStyle(
            String fontFamily,
            Measure fontSize,
            FontWeight fontWeight,
            Reports.FontStyle fontStyle,
            TextDecoration textDecoration)
        {
            Font font;
            try
            {
                byte[] fontData;
                if (TryResolveFont(fontFamily, ref fontWeight, ref fontStyle, out fontData))
                {
                    FontStyle internalFontStyle = ToInternalStyle(fontWeight, fontStyle);
                    // Example: Bold plus Italic is requested, but only Bold plus Normal is
                    // embedded. Resolution sets fontStyle to Normal, so the font is built Bold and
                    // the italic branch below is skipped.
                    font = new Font(fontFamily, (float)fontSize.InPoints, internalFontStyle, fontData);
                }
                else
                {
                    font = (Platform == Xps) ? new Font("Verdana", (float)fontSize.InPoints) : new Font(fontFamily, (float)fontSize.InPoints);
                }
            }
            catch (Exception)
            {
                font = new Font("Verdana", (float)fontSize.InPoints);
            }

            // Both checks return true for every family, so the second clause of each condition
            // below is false and only the requested style and weight decide the flags.
            bool supportsNormalStyle = IsNormalFontStyleSupported(fontFamily);
            bool supportsItalicStyle = IsItalicFontStyleSupported(fontFamily);
            if (fontStyle == Reports.FontStyle.Italic || (!supportsNormalStyle && supportsItalicStyle))
            {
                // This assignment replaces the whole style, so the Bold flag given at construction
                // is cleared and only restored by the bold branch below.
                font.Style = FontStyle.Italic;
            }

            if (fontWeight == FontWeight.Bold || (!supportsNormalStyle && !supportsItalicStyle))
            {
                // OR-ed in after italic, so a Bold plus Italic request ends as Bold combined with
                // Italic.
                font.Style |= FontStyle.Bold;
            }

            // Only Underline is mapped; any other decoration leaves the font undecorated.
            if (textDecoration == TextDecoration.Underline)
            {
                font.Underline = true;
            }

            return font;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "fontName", Justification = "Used in WPF")]
        private static bool IsNormalFontStyleSupported(string fontName)
        {
            // Ignores the name and returns true.
            return true;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "fontName", Justification = "Used in WPF")]
        private static bool IsItalicFontStyleSupported(string fontName)
        {
            // Ignores the name and returns true.
            return true;
        }

        // Uses the first embedded font whose Name equals the family exactly. It then tries, in
        // order, the requested style and weight, Normal style with the same weight, the same style
        // with Normal weight, and finally Normal plus Normal. Example: a request for Italic plus
        // Bold when only Normal plus Normal is embedded reaches the last attempt and sets both
        // values to Normal.
        private bool TryResolveFont(String fontFamily, ref FontWeight fontWeight, ref Reports.FontStyle fontStyle, out byte[] data)
        {
            data = null;
            EmbeddedFont font = EmbeddedFonts.FirstOrDefault(f => f.Name.Equals(fontFamily));
            if (font == null)
            {
                return false;
            }

            data = font.GetFontData(fontStyle, fontWeight);
            if (data != null)
            {
                return true;
            }

            // try normal style with the same weight
            data = font.GetFontData(Reports.FontStyle.Normal, fontWeight);
            if (data != null)
            {
                fontStyle = Reports.FontStyle.Normal;
                return true;
            }

            // try normal weight with the same style
            data = font.GetFontData(fontStyle, FontWeight.Normal);
            if (data != null)
            {
                fontWeight = FontWeight.Normal;
                return true;
            }

            // if specified variants are not supported try Normal+Normal combination 
            data = font.GetFontData(Reports.FontStyle.Normal, FontWeight.Normal);
            if (data != null)
            {
                fontStyle = Reports.FontStyle.Normal;
                fontWeight = FontWeight.Normal;
                return true;
            }

            // Data is null here, so the caller falls back to a font chosen by name.
            return false;
        }

        /// <summary>
        /// We need to special case this for Normal fonts and their combinations
        /// </summary>
        private static FontStyle ToInternalStyle(FontWeight fontWeight, Reports.FontStyle fontStyle)
        {
            // Bold plus Italic, and any combination not matched below, maps to BoldItalic.
            if (fontWeight == FontWeight.Normal && fontStyle == Reports.FontStyle.Normal)
            {
                return FontStyle.Normal;
            }
            else if (fontWeight == FontWeight.Bold && fontStyle == Reports.FontStyle.Normal)
            {
                return FontStyle.Bold;
            }
            else if (fontWeight == FontWeight.Normal && fontStyle == Reports.FontStyle.Italic)
            {
                return FontStyle.Italic;
            }

            return FontStyle.BoldItalic;
        }
        #endregion

        #region PdfReportItemRenderer Implementation
        // Does nothing, because the renderers and the Add helpers create each element already
        // attached to its site, cell or grid.
        internal override void PlaceRenderedElement(ReportItem item, object element) { }

        // The indexer replaces any earlier entry for the same item instead of throwing as Add
        // would.
        internal override void AddToRenderedItems(ReportItem item, object rendered) { this.RenderedElements[item] = rendered; }
        #endregion
    }
}
