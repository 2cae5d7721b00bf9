namespace Synetors.Documents.Excel
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// A worksheet: columns with widths, rows with heights and cells, merged regions and shapes.
    /// Rows, columns and cells come into being when they are first asked for.
    /// </summary>
    public class Worksheet
    {
        /// <summary>
        /// The width of a column whose width is not set, in 256ths of a digit: 64 pixels, as Excel
        /// shows such a column.
        /// </summary>
        internal const int DefaultColumnWidth = 2340;

        /// <summary>
        /// Twips per pixel at 96 dpi.
        /// </summary>
        private const double TwipsPerPixel = 15;

        private readonly WorksheetColumnCollection _columns;
        private readonly WorksheetRowCollection _rows;
        private readonly WorksheetMergedCellsRegionCollection _mergedCellsRegions;
        private readonly WorksheetShapeCollection _shapes = new WorksheetShapeCollection();

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
            _columns = new WorksheetColumnCollection();
            _rows = new WorksheetRowCollection(this);
            _mergedCellsRegions = new WorksheetMergedCellsRegionCollection(this);
        }

        internal Workbook Workbook { get; private set; }

        public string Name { get; private set; }

        public WorksheetColumnCollection Columns { get { return _columns; } }

        public WorksheetRowCollection Rows { get { return _rows; } }

        public WorksheetMergedCellsRegionCollection MergedCellsRegions { get { return _mergedCellsRegions; } }

        public WorksheetShapeCollection Shapes { get { return _shapes; } }

        /// <summary>
        /// The height of a row whose height is not set, in twips: that of a line of the default
        /// font (12.75 points for Arial 10, 15 points for Calibri 11).
        /// </summary>
        internal int DefaultRowHeight
        {
            get { return Workbook.Format == WorkbookFormat.Excel2007 ? 300 : 255; }
        }

        internal double GetColumnWidthInTwips(int index)
        {
            WorksheetColumn column;
            var width = _columns.TryGet(index, out column) ? column.Width : DefaultColumnWidth;
            return Workbook.CharacterWidth256thsToPixels(width) * TwipsPerPixel;
        }

        internal double GetRowHeightInTwips(int index)
        {
            WorksheetRow row;
            return _rows.TryGet(index, out row) ? row.Height : DefaultRowHeight;
        }

        /// <summary>
        /// The bounds in twips of the block of cells from the first to the last row and column.
        /// </summary>
        internal Rect GetBoundsInTwips(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            double left = 0, top = 0, width = 0, height = 0;
            for (int column = 0; column <= lastColumn; column++)
            {
                if (column < firstColumn)
                    left += GetColumnWidthInTwips(column);
                else
                    width += GetColumnWidthInTwips(column);
            }
            for (int row = 0; row <= lastRow; row++)
            {
                if (row < firstRow)
                    top += GetRowHeightInTwips(row);
                else
                    height += GetRowHeightInTwips(row);
            }
            return new Rect(left, top, width, height);
        }
    }

    /// <summary>
    /// The columns of a worksheet by index.
    /// </summary>
    public class WorksheetColumnCollection
    {
        private readonly SortedDictionary<int, WorksheetColumn> _columns = new SortedDictionary<int, WorksheetColumn>();

        internal WorksheetColumnCollection()
        {
        }

        public WorksheetColumn this[int index]
        {
            get
            {
                WorksheetColumn column;
                if (!_columns.TryGetValue(index, out column))
                {
                    column = new WorksheetColumn(index);
                    _columns.Add(index, column);
                }
                return column;
            }
        }

        internal bool TryGet(int index, out WorksheetColumn column)
        {
            return _columns.TryGetValue(index, out column);
        }

        internal IEnumerable<WorksheetColumn> Items { get { return _columns.Values; } }
    }

    /// <summary>
    /// A worksheet column.
    /// </summary>
    public class WorksheetColumn
    {
        internal WorksheetColumn(int index)
        {
            Index = index;
        }

        private int? _width;

        internal int Index { get; private set; }

        internal bool HasWidth { get { return _width.HasValue; } }

        /// <summary>
        /// The width in 256ths of the default font's digit width.
        /// </summary>
        public int Width
        {
            get { return _width ?? Worksheet.DefaultColumnWidth; }
            set { _width = value; }
        }
    }
}
