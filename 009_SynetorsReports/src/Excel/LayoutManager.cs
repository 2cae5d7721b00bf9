/*
 * Maps report items, by their position and size in twips, onto worksheet rows and columns. Column
 * widths come from a ColumnsManager built once for the whole report. Row heights come from a
 * RowsManager rebuilt each time Section is set, with RowOffset growing so each section's rows
 * follow the previous section's rows. GetColumn, GetColspan, GetRow and GetRowspan walk these size
 * lists and accept an edge within a tolerance; AdjustCellPosition stores the result in Row, Column
 * and the spans, and CurrentCell turns it into a free, possibly merged, worksheet cell. Table
 * fields skip the size walk and use the cumulative lists from the two Calculate methods, which the
 * document must hold before those fields are placed.
 */
using System.Collections.Generic;
using System.Linq;
using Synetors.Documents.Excel;
using Synetors.Reports.Instance;
using InstanceTable = Synetors.Reports.Instance.Table;

namespace Synetors.Reports.Excel
{
    /// <summary>
    /// Class which manages the way elements will be positioned in an Excel document.
    /// </summary>
    internal class LayoutManager : ILayoutManager
    {
        #region Constants

        /// <summary>
        /// Tolerances in twips, at 20 twips per point: an edge within 120 twips (6 pt) horizontally
        /// or 60 twips (3 pt) vertically snaps to a grid line instead of opening another column or
        /// row.
        /// </summary>
        private const long HorizontalAlignmentTolerance = 120L;
        private const long VerticalAlignmentTolerance = 60L;

        #endregion // Constants

        #region Fields

        private readonly ExcelDocument _excelDocument;
        private readonly Report _report;

        private readonly ColumnsManager _columnsManager;
        /// <summary>
        /// Section currently being laid out; its setter also replaces _rowsManager.
        /// </summary>
        private Synetors.Reports.Instance.Section _section;
        private RowsManager _rowsManager;

        /// <summary>
        /// Last cell handed out by CurrentCell; it is reused while its merged region still matches
        /// the current range, and UnmergeRegion depends on it.
        /// </summary>
        private WorksheetCell _currentCell; 

        #endregion // Fields

        #region Properties

        #region Public

        /// <summary>
        /// Represents the Row of the cell. 
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// Represents the Column of the cell.
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// Represents the RowSpan of the cell.
        /// </summary>
        public int RowSpan { get; set; }

        /// <summary>
        /// Represents the ColumnSpan of the cell.
        /// </summary>
        public short ColumnSpan { get; set; }

        /// <summary>
        /// Represents the row used to offset report elements. This is used if 2 or more section need different layouts.
        /// </summary>
        public int RowOffset { get; set; }

        /// <summary>
        /// Represents the extra offset used to delay sections rendering.
        /// </summary>
        public double ExtraOffset { get; set; }

        /// <summary>
        /// Worksheet column widths in twips, shared by all sections.
        /// </summary>
        public System.Collections.Generic.IList<long> WorksheetColumnWidths
        {
            get
            {
                return _columnsManager.ColumnWidths;
            }
        }

        /// <summary>
        /// Row heights of the current section only, indexed from 0, so RowOffset must be added to
        /// get worksheet rows; reading this before Section is set fails because no RowsManager
        /// exists yet.
        /// </summary>
        public System.Collections.Generic.IList<long> RowHeights
        {
            get
            {
                return _rowsManager.RowHeights;
            }
        }

        #endregion // Public

        #endregion // Properties

        #region Constructor

        internal LayoutManager(ExcelDocument excelDocument, Report report)
        {
            _excelDocument = excelDocument;
            _report = report;

            // Columns are generated once here and are not rebuilt when Section changes.
            _columnsManager = new ColumnsManager(_report, _excelDocument.Workbook, HorizontalAlignmentTolerance);
            _columnsManager.GenerateWidths(_excelDocument.ActiveWorksheet.Columns);
        }

        #endregion // Constructor

        #region Methods

        #region Public

        /// <summary>
        /// Gets or sets the section that will be used for building the layout.
        /// </summary>
        public Synetors.Reports.Instance.Section Section
        {
            get { return _section; }
            set
            {
                // Before the rows are rebuilt, the previous section's row count is added to the
                // offset; for example, a first section with 10 rows makes the next section start
                // at worksheet row 10.
                if (_rowsManager != null && _rowsManager.RowHeights.Count > 0)
                {
                    RowOffset += _rowsManager.RowHeights.Count;
                }

                _section = value;

                // Need to rebuild collections every time the Section is set
                _rowsManager = new RowsManager(_section, RowOffset, HorizontalAlignmentTolerance, VerticalAlignmentTolerance);
                _rowsManager.GenerateHeights(_excelDocument.ActiveWorksheet.Rows);
            }
        }

        /// <summary>
        /// Returns the <see cref="ColumnData"/> object for the specified report item, containing the column where the item should start and its colspan.
        /// </summary>
        public ColumnData GetColumnDataForItem(Synetors.Reports.Instance.ReportItem item)
        {
            var relatedItem = item.RelatedReportItem;
            // Items without a related report item get no column data, so callers receive null.
            if (relatedItem == null)
                return null;

            // A section is forced to start at the left edge and to span the summed width of all
            // columns.
            if (item is Synetors.Reports.Instance.Section)
                return GetColumnDataForItem(new ItemColumnKey(relatedItem) { Left = 0, Width = WorksheetColumnWidths.Sum() });
            return GetColumnDataForItem(new ItemColumnKey(relatedItem));
        }

        /// <summary>
        /// Returns the <see cref="ColumnData"/> object for the specified <see cref="ItemColumnKey"/>, containing the column where the item should start and its colspan.
        /// </summary>
        public ColumnData GetColumnDataForItem(ItemColumnKey itemColumnKey)
        {
            // Find column
            int column = GetColumn(itemColumnKey.Left);

            // Find span
            short columnSpan = GetColspan(column, itemColumnKey.Width);
            return new ColumnData(column, columnSpan);
        }

        /// <summary>
        /// Returns the <see cref="RowData"/> object for the specified report item, containing the row where the item should start and its rowspan.
        /// </summary>
        public RowData GetRowDataForItem(Synetors.Reports.Instance.ReportItem item, long alignmentTolerance = VerticalAlignmentTolerance)
        {
            return GetRowDataForItem(new ItemRowKey(item), alignmentTolerance);
        }

        /// <summary>
        /// Returns the <see cref="RowData"/> object for the specified <see cref="ItemRowKey"/>, containing the row where the item should start and its rowspan.
        /// </summary>
        public RowData GetRowDataForItem(ItemRowKey itemRowKey, long alignmentTolerance = VerticalAlignmentTolerance)
        {
            // Find row
            int row = GetRow(itemRowKey.Top);

            // Find span
            short rowSpan = GetRowspan(row, itemRowKey.Height, alignmentTolerance);
            return new RowData(row, rowSpan);
        }

        public WorksheetCell CurrentCell
        {
            get
            {
                // The cached cell is reused only when its merged region matches the current range
                // exactly, so reading twice for the same spanned item returns the same cell; an
                // unmerged cell is always rechecked.
                if (_currentCell != null)
                {
                    var mergedCellsRegion = _currentCell.AssociatedMergedCellsRegion;
                    if (mergedCellsRegion != null &&
                        mergedCellsRegion.FirstRow == Row && mergedCellsRegion.LastRow == LastRow &&
                        mergedCellsRegion.FirstColumn == Column && mergedCellsRegion.LastColumn == LastColumn)
                        return _currentCell;
                }

                // Moves down one row at a time until the target range neither overlaps a merged
                // region nor has a value in its top-left cell, so an item that would land on
                // content already written is pushed below it.
                while (_excelDocument.ActiveWorksheet.MergedCellsRegions.IsOverlappingWithMergedRegion(Row, Column, LastRow, LastColumn) || _excelDocument.ActiveWorksheet.Rows[Row].Cells[Column].Value != null)
                    Row++;

                // Only ranges bigger than one cell are merged.
                if (ColumnSpan > 1 || RowSpan > 1)
                {
                    _excelDocument.ActiveWorksheet.MergedCellsRegions.Add(Row, Column, LastRow, LastColumn);
                }

                _currentCell = _excelDocument.ActiveWorksheet.Rows[Row].Cells[Column];
                return _currentCell;
            }
        }

        /// <summary>
        /// Adjust Row/RowSpan and Column/ColumnSpan fields
        /// </summary>
        /// <param name="item">Report Item.</param>
        public void AdjustCellPosition(Synetors.Reports.Instance.ReportItem item)
        {
            // Table fields are placed from the table's span lists rather than from their own
            // geometry.
            var tableRecordField = item as Synetors.Reports.Instance.TableRecordField;
            if (tableRecordField != null)
            {
                AdjustCellPosition(tableRecordField);
                return;
            }

            // Get Row
            var row = GetRowDataForItem(item, VerticalAlignmentTolerance);
            // Row data is relative to the current section, so RowOffset converts it to a worksheet
            // row.
            Row = row.Row + RowOffset;
            RowSpan = row.RowSpan;

            // Get Column
            var column = GetColumnDataForItem(item);
            Column = column.Column;
            ColumnSpan = column.ColumnSpan;
        }

        public System.Collections.Generic.IList<int> CalculateColspansForTable(int firstTableColumn, InstanceTable table)
        {
            var relatedTabular = table.RelatedTabular;
            var columns = relatedTabular.ColumnsDefinition.Items;
            var columnSpans = new System.Collections.Generic.List<int>(columns.Count);
            int start = 0;
            foreach (var column in columns)
            {
                long columnWidth = (long)column.Width.InTwips;
                var matchingCells = relatedTabular.Cells.Where(c => Cell.GetColumn(c) == column.ColumnNumber);
                // Each entry is the running total of worksheet columns covered so far, and a
                // definition without cells adds 0. Per-column spans of 2, 1 and 2 give [2, 3, 5].
                int colspan = matchingCells.Any() ? GetColspan(firstTableColumn + start, columnWidth) : 0;
                start += colspan;
                columnSpans.Add(start);
            }

            return columnSpans;
        }

        public System.Collections.Generic.IList<int> CalculateRowspansForTable(int firstTableRow, InstanceTable table)
        {
            // firstTableRow is a worksheet row, while GetRowspan indexes the section-relative
            // RowHeights, so RowOffset is removed first.
            firstTableRow -= RowOffset;
            var records = table.Records;
            var rowSpans = new System.Collections.Generic.List<int>(records.Count);
            int start = 0;
            foreach (var record in records)
            {
                var recordHeight = (long)Measure.ConvertTo(record.HeightInPt, Unit.Point, Unit.Twip);
                // Tolerance 0 means any height left over, however small, adds another row.
                start += GetRowspan(firstTableRow + start, recordHeight, 0);
                rowSpans.Add(start);
            }

            return rowSpans;
        }

        public void UnmergeRegion()
        {
            // Uses the cell last returned by CurrentCell, so that property must be read first;
            // otherwise _currentCell is null.
            WorksheetMergedCellsRegion region = _currentCell.AssociatedMergedCellsRegion;
            if (region != null)
            {
                _excelDocument.ActiveWorksheet.MergedCellsRegions.Remove(region);
            }
        }

        #endregion // Public
        #region Private

        private void AdjustCellPosition(Synetors.Reports.Instance.TableRecordField field)
        {
            // The field starts after the worksheet columns taken by all table columns before it;
            // with spans [2, 3, 5] and FirstTableColumn 4, a field at Column 1 starts at 4 + 2 =
            // 6.
            Column = _excelDocument.FirstTableColumn + (field.Column > 0 ? _excelDocument.TableColumnSpans[field.Column - 1] : 0);
            ColumnSpan = 0;
            // Sums the per-column differences across the spanned table columns; Column 1 with
            // ColumnSpan 2 adds (5 - 3) + (3 - 2) = 3.
            for (int i = field.ColumnSpan - 1; i >= 0; i--)
            {
                int previousSpan = field.Column + i - 1 >= 0 ? _excelDocument.TableColumnSpans[field.Column + i - 1] : 0;
                ColumnSpan += (short)(_excelDocument.TableColumnSpans[field.Column + i] - previousSpan);
            }

            // A span of 0, from table columns that got no worksheet columns, is raised to 1 so the
            // field still gets a cell.
            if (ColumnSpan == 0)
                ColumnSpan = 1;

            // Rows follow the same cumulative scheme, using TableRowSpans.
            Row = _excelDocument.FirstTableRow + (field.Row > 0 ? _excelDocument.TableRowSpans[field.Row - 1] : 0);
            RowSpan = 0;
            for (int i = field.RowSpan - 1; i >= 0; i--)
            {
                int previousSpan = field.Row + i - 1 >= 0 ? _excelDocument.TableRowSpans[field.Row + i - 1] : 0;
                RowSpan += (short)(_excelDocument.TableRowSpans[field.Row + i] - previousSpan);
            }

            if (RowSpan == 0)
                RowSpan = 1;
        }

        private int GetColumn(long itemLeft)
        {
            int column = 0;
            long left = 0;

            do
            {
                // Stops at the first column whose left edge is no more than the tolerance short of
                // the item's left. With widths [1000, 1000, 1000] and itemLeft 2050, lefts 0 and
                // 1000 are too far and 2000 is 50 away, so column 2 is returned; an item beyond
                // every edge gets WorksheetColumnWidths.Count.
                if (itemLeft - left <= HorizontalAlignmentTolerance)
                    break;

                left += WorksheetColumnWidths[column];
                column++;
            }
            while (column < WorksheetColumnWidths.Count);

            return column;
        }

        private short GetColspan(int column, long itemWidth)
        {
            short columnSpan = 0;

            var columnWidth = new System.Func<short, long>(
            cs =>
            {
                // Past the last column, the width counts as long.MaxValue.
                return column + cs < WorksheetColumnWidths.Count ? WorksheetColumnWidths[column + cs] : long.MaxValue;
            });

            long width = 0;

            do
            {
                // Adds columns until at most the tolerance of the width is left uncovered, never
                // going past the last column. From column 1 of [1000, 1000, 1000], a width of 1100
                // gives 1 (100 left over) and 1900 gives 2. A width of 120 or less gives 0.
                if (itemWidth - width <= HorizontalAlignmentTolerance)
                    break;

                width += columnWidth(columnSpan);
                columnSpan++;
            }
            while (column + columnSpan < WorksheetColumnWidths.Count);

            return columnSpan;
        }

        private int GetRow(long itemTop)
        {
            int row = 0;
            long top = 0;

            do
            {
                if (itemTop - top <= VerticalAlignmentTolerance)
                    break;

                // Unlike GetColumn, a missing row height adds 0.
                top += row < RowHeights.Count ? RowHeights[row] : 0;
                row++;
            }
            while (row < RowHeights.Count);

            return row;
        }

        private short GetRowspan(int row, long itemHeight, long alignmentTolerance = VerticalAlignmentTolerance)
        {
            short rowSpan = 0;

            var rowHeight = new System.Func<short, long>(
            rs =>
            {
                return row + rs < RowHeights.Count ? RowHeights[row + rs] : long.MaxValue;
            });

            long height = 0;

            do
            {
                // Same walk as GetColspan but with a caller-chosen tolerance: the default 60 twips
                // serves item geometry, while tables pass 0.
                if (itemHeight - height <= alignmentTolerance)
                    break;

                height += rowHeight(rowSpan);
                rowSpan++;
            }
            while (row + rowSpan < RowHeights.Count);

            return rowSpan;
        }

        #endregion // Private

        #endregion // Methods

        /// <summary>
        /// Inclusive last indexes of the range, where a span of 0 counts as 1; Row 4 with RowSpan 3
        /// gives LastRow 6.
        /// </summary>
        private int LastRow { get { return Row + (RowSpan > 0 ? RowSpan - 1 : 0); } }
        private int LastColumn { get { return Column + (ColumnSpan > 0 ? ColumnSpan - 1 : 0); } }
    }
}
