/*
 * Builds a worksheet in both workbook formats through the Synetors Excel model, saves it to memory
 * and reads it back with NPOI to check what reached the file. PlaceLabel searches downward for the
 * first free block, then merges it and writes the value, so labels placed one after another never
 * share cells. The test then checks the merged regions, sizes, fonts, fills, borders and the
 * single shape.
 */
using System.Drawing;
using System.IO;
using NPOI.SS.UserModel;
using Synetors.Documents.Excel;
using Synetors.Documents.Excel.PredefinedShapes;
using Xunit;

namespace Synetors.Tests.Excel
{
    public class WorkbookTests
    {
        // Lays out two labels as 009's LayoutManager does: the second asks for cells that the first
        // one's merged region holds, so it moves down below it; then reads the file back with NPOI.
        [Theory]
        [InlineData(WorkbookFormat.Excel97To2003)]
        [InlineData(WorkbookFormat.Excel2007)]
        public void MergedLabelsFormatsAndShapesAreWritten(WorkbookFormat format)
        {
            var workbook = new Workbook(format);
            var worksheet = workbook.Worksheets.Add("Report");
            // 100 pixels are converted to a width in 256ths of a character; the saved file holds
            // 3657 for column A.
            worksheet.Columns[0].Width = (int)workbook.PixelsToCharacterWidth256ths(100);
            worksheet.Rows[0].Height = 400;
            // Fill is set only on A1 to C1, before any merge, so C2 in the second row comes back
            // without a fill.
            for (int column = 0; column < 3; column++)
            {
                var background = worksheet.Rows[0].Cells[column].CellFormat;
                background.FillPatternForegroundColor = Color.FromArgb(255, 10, 200, 30);
                background.FillPattern = FillPatternStyle.Solid;
            }

            var first = PlaceLabel(worksheet, 0, 0, 2, 3, 12.5);
            first.CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            first.CellFormat.Font.Height = 240;
            // The assertions below expect the region's borders on its edge cells: the top border
            // on its first row (A1) and the bottom border on its last row, so A1 reads no bottom
            // border and C2 reads Medium.
            first.CellFormat.TopBorderStyle = CellBorderLineStyle.Thick;
            first.CellFormat.BottomBorderStyle = CellBorderLineStyle.Medium;
            first.CellFormat.BottomBorderColor = Color.Blue;
            // Asks for B2:B3. B2 lies inside A1:C2, so PlaceLabel moves one row down and places
            // B3:B4, giving FirstRow 2.
            var second = PlaceLabel(worksheet, 1, 1, 2, 1, "below");
            Assert.Equal(2, second.FirstRow);

            var shape = new RectangleShape { Text = new FormattedString("shape") };
            // The rectangle gets the same twip bounds as the second region, so it sits over B3:B4.
            shape.SetBoundsInTwips(worksheet, second.GetBoundsInTwips());
            worksheet.Shapes.Add(shape);
            shape.Text.GetFont(0).Bold = ExcelDefaultableBoolean.True;

            var stream = new MemoryStream();
            workbook.Save(stream);
            // Rewinds so NPOI reads from the start; WorkbookFactory chooses HSSF or XSSF from the
            // stream's content.
            stream.Position = 0;
            var sheet = WorkbookFactory.Create(stream).GetSheet("Report");

            Assert.Equal(2, sheet.NumMergedRegions);
            Assert.Equal("A1:C2", sheet.GetMergedRegion(0).FormatAsString());
            Assert.Equal("B3:B4", sheet.GetMergedRegion(1).FormatAsString());
            Assert.Equal(3657, sheet.GetColumnWidth(0));
            Assert.Equal(400, sheet.GetRow(0).Height);
            var a1 = sheet.GetRow(0).GetCell(0);
            Assert.Equal(CellType.Numeric, a1.CellType);
            Assert.Equal(12.5, a1.NumericCellValue);
            Assert.True(a1.CellStyle.GetFont(sheet.Workbook).IsBold);
            Assert.Equal(240, a1.CellStyle.GetFont(sheet.Workbook).FontHeight);
            Assert.Equal(FillPattern.SolidForeground, a1.CellStyle.FillPattern);
            Assert.Equal(BorderStyle.Thick, a1.CellStyle.BorderTop);
            Assert.Equal(BorderStyle.None, a1.CellStyle.BorderBottom);
            var c2 = sheet.GetRow(1).GetCell(2).CellStyle;
            Assert.Equal(BorderStyle.None, c2.BorderTop);
            Assert.Equal(BorderStyle.Medium, c2.BorderBottom);
            Assert.Equal(FillPattern.NoFill, c2.FillPattern);
            Assert.Equal("below", sheet.GetRow(2).GetCell(1).StringCellValue);
            // Shapes are read per format, from the XSSF drawing's shape list or from the HSSF
            // patriarch's children; either must hold exactly the one rectangle.
            Assert.Single(sheet.CreateDrawingPatriarch() is NPOI.XSSF.UserModel.XSSFDrawing drawing
                ? (System.Collections.IList)drawing.GetShapes()
                : ((NPOI.HSSF.UserModel.HSSFPatriarch)sheet.DrawingPatriarch).Children);
        }

        // As LayoutManager.CurrentCell: move down while the block overlaps a merged region or starts
        // on a cell with a value, then merge it and write the value.
        private static WorksheetMergedCellsRegion PlaceLabel(Worksheet worksheet, int row, int column, int rowSpan, int columnSpan, object value)
        {
            // The inclusive end row and column are start plus span minus one; for example, row 1
            // with span 2 covers rows 1 to 2. The loop stops at the first row where the block
            // overlaps no region and its top-left cell is empty.
            while (worksheet.MergedCellsRegions.IsOverlappingWithMergedRegion(row, column, row + rowSpan - 1, column + columnSpan - 1)
                   || worksheet.Rows[row].Cells[column].Value != null)
                row++;
            var region = worksheet.MergedCellsRegions.Add(row, column, row + rowSpan - 1, column + columnSpan - 1);
            // Checks that the region's bottom-right cell reports the new region as its merged
            // region.
            Assert.Same(region, worksheet.Rows[row + rowSpan - 1].Cells[column + columnSpan - 1].AssociatedMergedCellsRegion);
            region.Value = value;
            return region;
        }
    }
}
