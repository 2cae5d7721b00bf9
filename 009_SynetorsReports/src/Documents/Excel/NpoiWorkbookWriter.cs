/*
 * Turns a Workbook into an NPOI workbook and writes it to a stream. For each worksheet it sets
 * column widths and row heights, then writes every cell, then adds merged regions and shapes. A
 * cell's format, with its merged region's format laid over it, becomes a text key. GetStyle and
 * GetFont build one NPOI style or font per distinct key and reuse it after that. Colours go to the
 * newer format as RGB values and to the older one as palette indexes; GetPaletteIndex keeps track
 * of which palette entries it has taken.
 */
namespace Synetors.Documents.Excel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;
    using NPOI.XSSF.UserModel;
    using Color = System.Drawing.Color;
    using Synetors.Documents.Excel.PredefinedShapes;

    /// <summary>
    /// Writes a workbook with NPOI: the older format as HSSF (BIFF8), the newer as XSSF. Formats
    /// become shared cell styles, one for each distinct format; in the older format colours are
    /// taken into its palette of 56.
    /// </summary>
    internal sealed class NpoiWorkbookWriter
    {
        /// <summary>
        /// One twip is 1/1440 inch and one EMU is 1/914400 inch, so one twip is 635 EMUs.
        /// </summary>
        private const int EmusPerTwip = 635;

        /// <summary>
        /// The built-in number format "m/d/yy h:mm", given to cells that hold a date.
        /// </summary>
        private const short DateTimeFormat = 0x16;

        private readonly Workbook _workbook;
        private readonly IWorkbook _npoiWorkbook;
        private readonly bool _isXlsx;
        /// <summary>
        /// Keyed by the format key plus a date marker, so each distinct format gets a single NPOI
        /// style.
        /// </summary>
        private readonly Dictionary<string, ICellStyle> _styles = new Dictionary<string, ICellStyle>();
        /// <summary>
        /// Keyed by WorkbookFont.Key and shared by cell styles and rich-text runs.
        /// </summary>
        private readonly Dictionary<string, IFont> _fonts = new Dictionary<string, IFont>();
        /// <summary>
        /// Maps an RGB value, with alpha dropped, to the palette index chosen for it in the older
        /// format.
        /// </summary>
        private readonly Dictionary<int, short> _paletteIndexOfColor = new Dictionary<int, short>();
        /// <summary>
        /// Indexes already handed out, so a later colour never takes over an entry that is still in
        /// use.
        /// </summary>
        private readonly HashSet<short> _usedPaletteIndexes = new HashSet<short>();

        internal NpoiWorkbookWriter(Workbook workbook)
        {
            _workbook = workbook;
            // Any format other than Excel2007 is written as HSSF.
            _isXlsx = workbook.Format == WorkbookFormat.Excel2007;
            _npoiWorkbook = _isXlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
        }

        internal void Write(Stream stream)
        {
            foreach (var worksheet in _workbook.Worksheets)
                WriteWorksheet(worksheet);
            // The true argument leaves the caller's stream open after writing.
            _npoiWorkbook.Write(stream, true);
        }

        private void WriteWorksheet(Worksheet worksheet)
        {
            var sheet = _npoiWorkbook.CreateSheet(worksheet.Name);

            // Only columns with a set width are changed; the others keep the sheet's default
            // width.
            foreach (var column in worksheet.Columns.Items.Where(c => c.HasWidth))
            {
                sheet.SetColumnWidth(column.Index, column.Width);
                // The newer format keeps no empty width: the column is hidden instead.
                if (column.Width == 0)
                    sheet.SetColumnHidden(column.Index, true);
            }

            // GetRow creates the row when it does not exist yet; the height is cast to short for
            // NPOI.
            foreach (var row in worksheet.Rows.Items.Where(r => r.HasHeight))
                GetRow(sheet, row.Index).Height = (short)row.Height;

            // Every cell of a merged region is written, since each takes the region's format.
            var regions = worksheet.MergedCellsRegions.ToList();
            // The regions are copied to a list once, because they are walked here and again after
            // the cells are written.
            foreach (var region in regions)
            {
                for (int row = region.FirstRow; row <= region.LastRow; row++)
                {
                    // The result is discarded. Only the indexer access matters, and it has to
                    // happen before the cell loop below enumerates each row's items.
                    for (int column = region.FirstColumn; column <= region.LastColumn; column++)
                        _ = worksheet.Rows[row].Cells[column];
                }
            }

            // WriteCell skips cells that have neither a value nor a format.
            foreach (var row in worksheet.Rows.Items)
            {
                foreach (var cell in row.Cells.Items)
                    WriteCell(worksheet, sheet, cell);
            }

            // Merges are added after every cell is written. CellRangeAddress takes its bounds in
            // first row, last row, first column, last column order.
            foreach (var region in regions)
                sheet.AddMergedRegion(new CellRangeAddress(region.FirstRow, region.LastRow, region.FirstColumn, region.LastColumn));

            // A drawing patriarch is created only when the sheet has shapes.
            if (worksheet.Shapes.Any())
            {
                var drawing = sheet.CreateDrawingPatriarch();
                foreach (var shape in worksheet.Shapes)
                    WriteShape(worksheet, drawing, shape);
            }
        }

        private void WriteCell(Worksheet worksheet, ISheet sheet, WorksheetCell cell)
        {
            // OwnFormat may be null. That case is covered below by a fresh empty format or by the
            // null check.
            var format = cell.OwnFormat;
            var region = worksheet.MergedCellsRegions.Find(cell.RowIndex, cell.ColumnIndex);
            if (region != null)
            {
                // The region's settings win over the cell's, but its borders apply only on the
                // region's outer edges. For example, in a region covering rows 2 to 4 and columns
                // 1 to 3, the cell at row 2, column 3 takes the region's top and right borders and
                // keeps its own left and bottom.
                format = (format ?? new WorksheetCellFormat()).Overlay(region.OwnFormat,
                    cell.RowIndex == region.FirstRow, cell.ColumnIndex == region.FirstColumn,
                    cell.RowIndex == region.LastRow, cell.ColumnIndex == region.LastColumn);
            }
            // A cell with no value and no format is not created in NPOI at all.
            if (format == null && cell.Value == null)
                return;

            var npoiCell = GetRow(sheet, cell.RowIndex).CreateCell(cell.ColumnIndex);
            bool isDate = SetValue(npoiCell, cell.Value);
            // A date with no format still gets a style, because the date number format lives in
            // the style.
            if (format != null || isDate)
                npoiCell.CellStyle = GetStyle(format ?? new WorksheetCellFormat(), isDate);
        }

        /// <summary>
        /// Writes the value as a number, a date, a boolean or text; true for a date.
        /// </summary>
        private static bool SetValue(ICell cell, object value)
        {
            if (value == null)
                return false;
            // An enum reports its underlying type's code, so it is written as a number.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    cell.SetCellValue((bool)value);
                    return false;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // Every numeric type goes through double. Values past double precision are
                    // rounded: 9007199254740993 becomes 9007199254740992.
                    cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    return false;
                case TypeCode.DateTime:
                    // NPOI stores the date as a day number; it is shown as a date only through the
                    // number format GetStyle adds.
                    cell.SetCellValue((DateTime)value);
                    return true;
                default:
                    // Strings, chars and any other object are written as their invariant-culture
                    // text.
                    cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    return false;
            }
        }

        private ICellStyle GetStyle(WorksheetCellFormat format, bool isDate)
        {
            // The marker keeps dated and undated cells of the same format on separate styles,
            // since only one of them carries the date number format. Key K gives the styles K and
            // K|date.
            var key = format.Key + (isDate ? "|date" : string.Empty);
            ICellStyle style;
            if (_styles.TryGetValue(key, out style))
                return style;

            style = _npoiWorkbook.CreateCellStyle();
            style.SetFont(GetFont(format.OwnFont));
            style.Alignment = ToNpoi(format.Alignment);
            style.VerticalAlignment = ToNpoi(format.VerticalAlignment);
            style.WrapText = format.WrapText == ExcelDefaultableBoolean.True;
            // A fill is written only for the Solid pattern with a colour that is not fully
            // transparent. The unset default, Color.Empty, has alpha 0 and so gives no fill.
            if (format.FillPattern == FillPatternStyle.Solid && format.FillPatternForegroundColor.A != 0)
            {
                style.FillPattern = FillPattern.SolidForeground;
                var color = format.FillPatternForegroundColor;
                // XSSF takes the RGB value itself, while HSSF takes an index into the workbook
                // palette.
                if (_isXlsx)
                    ((XSSFCellStyle)style).SetFillForegroundColor(ToXssf(color));
                else
                    style.FillForegroundColor = GetPaletteIndex(color);
            }

            // All four border styles are always set; an unset side maps to BorderStyle.None.
            style.BorderTop = ToNpoi(format.TopBorderStyle);
            style.BorderLeft = ToNpoi(format.LeftBorderStyle);
            style.BorderBottom = ToNpoi(format.BottomBorderStyle);
            style.BorderRight = ToNpoi(format.RightBorderStyle);
            // Border colours are set only when not transparent, so an unset colour leaves NPOI's
            // default.
            if (format.TopBorderColor.A != 0)
            {
                if (_isXlsx) ((XSSFCellStyle)style).SetTopBorderColor(ToXssf(format.TopBorderColor));
                else style.TopBorderColor = GetPaletteIndex(format.TopBorderColor);
            }
            if (format.LeftBorderColor.A != 0)
            {
                if (_isXlsx) ((XSSFCellStyle)style).SetLeftBorderColor(ToXssf(format.LeftBorderColor));
                else style.LeftBorderColor = GetPaletteIndex(format.LeftBorderColor);
            }
            if (format.BottomBorderColor.A != 0)
            {
                if (_isXlsx) ((XSSFCellStyle)style).SetBottomBorderColor(ToXssf(format.BottomBorderColor));
                else style.BottomBorderColor = GetPaletteIndex(format.BottomBorderColor);
            }
            if (format.RightBorderColor.A != 0)
            {
                if (_isXlsx) ((XSSFCellStyle)style).SetRightBorderColor(ToXssf(format.RightBorderColor));
                else style.RightBorderColor = GetPaletteIndex(format.RightBorderColor);
            }

            // Only styles whose key ends in the date marker get the date number format.
            if (isDate)
                style.DataFormat = DateTimeFormat;

            // Add cannot collide here, because the lookup above just found the key absent.
            _styles.Add(key, style);
            return style;
        }

        private IFont GetFont(WorkbookFont font)
        {
            var key = font.Key;
            IFont npoiFont;
            if (_fonts.TryGetValue(key, out npoiFont))
                return npoiFont;

            npoiFont = _npoiWorkbook.CreateFont();
            // Name and height are set only when they were made, so otherwise NPOI's default font
            // name and height stay.
            if (font.Name != null)
                npoiFont.FontName = font.Name;
            // The height is in twips: 220 is 11 points.
            if (font.Height > 0)
                npoiFont.FontHeight = font.Height;
            // Default counts as not bold and not italic.
            npoiFont.IsBold = font.Bold == ExcelDefaultableBoolean.True;
            npoiFont.IsItalic = font.Italic == ExcelDefaultableBoolean.True;
            npoiFont.Underline = font.UnderlineStyle == FontUnderlineStyle.Single ? FontUnderlineType.Single : FontUnderlineType.None;
            // A transparent or unset colour leaves the font's automatic colour.
            if (font.Color.A != 0)
            {
                if (_isXlsx)
                    ((XSSFFont)npoiFont).SetColor(ToXssf(font.Color));
                else
                    npoiFont.Color = GetPaletteIndex(font.Color);
            }

            _fonts.Add(key, npoiFont);
            return npoiFont;
        }

        private void WriteShape(Worksheet worksheet, IDrawing drawing, WorksheetShape shape)
        {
            // CreateAnchor turns the twip bounds into cell positions with offsets.
            var anchor = CreateAnchor(worksheet, shape.BoundsInTwips);
            // Every positioning mode other than DontMoveOrSizeWithCells moves and resizes with the
            // cells.
            anchor.AnchorType = shape.PositioningMode == ShapePositioningMode.DontMoveOrSizeWithCells
                ? AnchorType.DontMoveAndResize
                : AnchorType.MoveAndResize;

            var image = shape as WorksheetImage;
            if (image != null)
            {
                // The PNG bytes are added to the workbook once per image, and the picture refers
                // to them by index.
                int pictureIndex = _npoiWorkbook.AddPicture(image.Png, PictureType.PNG);
                var picture = drawing.CreatePicture(anchor, pictureIndex);
                if (_isXlsx)
                    SetFillAndOutline((XSSFPicture)picture, ((XSSFPicture)picture).GetCTPicture().spPr, shape);
                else
                    SetFillAndOutline((HSSFPicture)picture, shape);
                return;
            }

            // Every shape that is not an image is cast to RectangleShape.
            var text = CreateText(((RectangleShape)shape).Text);
            if (_isXlsx)
            {
                // XSSF draws a simple shape of rectangle type, while HSSF below uses a textbox;
                // both get the same rich text.
                var rectangle = ((XSSFDrawing)drawing).CreateSimpleShape((XSSFClientAnchor)anchor);
                rectangle.ShapeType = (int)ShapeTypes.Rectangle;
                rectangle.SetText((XSSFRichTextString)text);
                SetFillAndOutline(rectangle, rectangle.GetCTShape().spPr, shape);
            }
            else
            {
                var rectangle = ((HSSFPatriarch)drawing).CreateTextbox((HSSFClientAnchor)anchor);
                rectangle.String = text;
                SetFillAndOutline(rectangle, shape);
            }
        }

        private IRichTextString CreateText(FormattedString formattedString)
        {
            // A null formatted string gives empty rich text with no fonts applied.
            var value = formattedString != null ? formattedString.Value : string.Empty;
            IRichTextString text = _isXlsx ? (IRichTextString)new XSSFRichTextString(value) : new HSSFRichTextString(value);
            if (formattedString == null)
                return text;

            // Font runs are keyed by start index, and each run lasts until the next key or the end
            // of the text. For text of length 10 with fonts at 0 and 4, the runs are 0–4 and 4–10.
            var fonts = formattedString.Fonts.ToList();
            for (int i = 0; i < fonts.Count; i++)
            {
                // Starts past the end are clamped and empty runs are skipped. A key of 12 on text
                // of length 10 gives 10 to 10 and is not applied.
                int start = Math.Min(fonts[i].Key, value.Length);
                int end = i + 1 < fonts.Count ? Math.Min(fonts[i + 1].Key, value.Length) : value.Length;
                if (start < end)
                    text.ApplyFont(start, end, GetFont(fonts[i].Value));
            }
            return text;
        }

        private static void SetFillAndOutline(XSSFShape npoiShape, NPOI.OpenXmlFormats.Dml.Spreadsheet.CT_ShapeProperties properties, WorksheetShape shape)
        {
            // Only the RGB parts are written; the alpha of the fill and outline colours is
            // ignored.
            if (shape.Fill != null)
                npoiShape.SetFillColor(shape.Fill.Color.R, shape.Fill.Color.G, shape.Fill.Color.B);
            else
                npoiShape.IsNoFill = true;

            // Without an outline, the spPr line properties are created if missing and given
            // noFill.
            if (shape.Outline != null)
                npoiShape.SetLineStyleColor(shape.Outline.Color.R, shape.Outline.Color.G, shape.Outline.Color.B);
            else
                (properties.ln ?? (properties.ln = new NPOI.OpenXmlFormats.Dml.CT_LineProperties())).noFill = new NPOI.OpenXmlFormats.Dml.CT_NoFillProperties();
        }

        private static void SetFillAndOutline(HSSFShape npoiShape, WorksheetShape shape)
        {
            if (shape.Fill != null)
                npoiShape.SetFillColor(shape.Fill.Color.R, shape.Fill.Color.G, shape.Fill.Color.B);
            else
                npoiShape.IsNoFill = true;

            // The older format marks a missing outline through LineStyle.None instead.
            if (shape.Outline != null)
                npoiShape.SetLineStyleColor(shape.Outline.Color.R, shape.Outline.Color.G, shape.Outline.Color.B);
            else
                npoiShape.LineStyle = LineStyle.None;
        }

        /// <summary>
        /// The anchor of bounds in twips: the cells of their corners and the offsets in those
        /// cells, in EMUs for the newer format and in 1024ths of the column width and 256ths of
        /// the row height for the older.
        /// </summary>
        private IClientAnchor CreateAnchor(Worksheet worksheet, System.Windows.Rect bounds)
        {
            // Each corner is found on its own; the right and bottom edges give the cell where the
            // shape ends.
            double dx1, dy1, dx2, dy2;
            int column1 = FindColumn(worksheet, bounds.Left, out dx1);
            int row1 = FindRow(worksheet, bounds.Top, out dy1);
            int column2 = FindColumn(worksheet, bounds.Right, out dx2);
            int row2 = FindRow(worksheet, bounds.Bottom, out dy2);
            if (_isXlsx)
            {
                // Twip offsets are scaled to EMUs: 100 twips becomes 63500.
                return new XSSFClientAnchor((int)(dx1 * EmusPerTwip), (int)(dy1 * EmusPerTwip), (int)(dx2 * EmusPerTwip), (int)(dy2 * EmusPerTwip),
                    column1, row1, column2, row2);
            }

            // HSSF offsets are fractions of their cell, at most 1023 across a column and 255 down
            // a row.
            return new HSSFClientAnchor(
                Fraction(dx1, worksheet.GetColumnWidthInTwips(column1), 1023), Fraction(dy1, worksheet.GetRowHeightInTwips(row1), 255),
                Fraction(dx2, worksheet.GetColumnWidthInTwips(column2), 1023), Fraction(dy2, worksheet.GetRowHeightInTwips(row2), 255),
                column1, row1, column2, row2);
        }

        private static int Fraction(double offset, double size, int units)
        {
            // The offset over the size is scaled by units + 1, rounded, then capped at units, and
            // a zero size gives 0. For example, 720 twips into a 1440-twip column gives 512, while
            // 1440 would give 1024 and is capped to 1023.
            return size > 0 ? (int)Math.Min(units, Math.Round(offset / size * (units + 1))) : 0;
        }

        /// <summary>
        /// The column in which the distance in twips from the left edge falls, and the offset in it.
        /// </summary>
        private static int FindColumn(Worksheet worksheet, double x, out double offset)
        {
            int column = 0;
            double left = 0;
            // Widths are added until x falls before the next column's right edge. With widths of
            // 1000, x = 2500 passes columns 0 and 1 and stops in column 2 at offset 500. An x on a
            // border belongs to the column to its right, and zero-width columns are passed over.
            for (double width = worksheet.GetColumnWidthInTwips(column); x >= left + width; width = worksheet.GetColumnWidthInTwips(++column))
                left += width;
            offset = x - left;
            return column;
        }

        private static int FindRow(Worksheet worksheet, double y, out double offset)
        {
            int row = 0;
            double top = 0;
            // Same walk as FindColumn, over row heights.
            for (double height = worksheet.GetRowHeightInTwips(row); y >= top + height; height = worksheet.GetRowHeightInTwips(++row))
                top += height;
            offset = y - top;
            return row;
        }

        private static IRow GetRow(ISheet sheet, int index)
        {
            // Reuses a row created earlier, so the height set in WriteWorksheet and the cells
            // written later share one IRow.
            return sheet.GetRow(index) ?? sheet.CreateRow(index);
        }

        private static XSSFColor ToXssf(Color color)
        {
            // The alpha is dropped; only the three RGB bytes are passed.
            return new XSSFColor(new[] { color.R, color.G, color.B });
        }

        /// <summary>
        /// The palette index of the colour: an entry of that colour, else one of the entries not
        /// used yet set to it, else the nearest entry once all 56 are taken.
        /// </summary>
        private short GetPaletteIndex(Color color)
        {
            // Masking off the alpha makes colours that differ only in alpha share one entry.
            int rgb = color.ToArgb() & 0xFFFFFF;
            short index;
            if (_paletteIndexOfColor.TryGetValue(rgb, out index))
                return index;

            var palette = ((HSSFWorkbook)_npoiWorkbook).GetCustomPalette();
            // A palette entry that already has the exact RGB is reused as it is, and it is marked
            // used below so it is not overwritten.
            var existing = palette.FindColor(color.R, color.G, color.B);
            if (existing != null)
            {
                index = existing.Indexed;
            }
            else
            {
                // Free entries are searched downward from 0x3F to 0x08, which is 56 slots. The
                // first new colour takes 0x3F and the next 0x3E.
                index = 0x3F;
                while (index >= 0x08 && _usedPaletteIndexes.Contains(index))
                    index--;
                if (index >= 0x08)
                    palette.SetColorAtIndex(index, color.R, color.G, color.B);
                else
                    index = palette.FindSimilarColor(color.R, color.G, color.B).Indexed;
            }

            _usedPaletteIndexes.Add(index);
            _paletteIndexOfColor.Add(rgb, index);
            return index;
        }

        private static HorizontalAlignment ToNpoi(HorizontalCellAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalCellAlignment.Left: return HorizontalAlignment.Left;
                case HorizontalCellAlignment.Center: return HorizontalAlignment.Center;
                case HorizontalCellAlignment.Right: return HorizontalAlignment.Right;
                // Default maps to General, which puts text left and numbers right.
                default: return HorizontalAlignment.General;
            }
        }

        private static VerticalAlignment ToNpoi(VerticalCellAlignment alignment)
        {
            switch (alignment)
            {
                case VerticalCellAlignment.Top: return VerticalAlignment.Top;
                case VerticalCellAlignment.Center: return VerticalAlignment.Center;
                // Default and Bottom both map to Bottom.
                default: return VerticalAlignment.Bottom;
            }
        }

        private static BorderStyle ToNpoi(CellBorderLineStyle style)
        {
            switch (style)
            {
                case CellBorderLineStyle.Thin: return BorderStyle.Thin;
                case CellBorderLineStyle.Medium: return BorderStyle.Medium;
                case CellBorderLineStyle.Thick: return BorderStyle.Thick;
                // None and any other value map to BorderStyle.None.
                default: return BorderStyle.None;
            }
        }
    }
}
