namespace Synetors.Documents.Excel
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// The rows of a worksheet by index.
    /// </summary>
    public class WorksheetRowCollection
    {
        private readonly Worksheet _worksheet;
        private readonly SortedDictionary<int, WorksheetRow> _rows = new SortedDictionary<int, WorksheetRow>();

        internal WorksheetRowCollection(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        public WorksheetRow this[int index]
        {
            get
            {
                WorksheetRow row;
                if (!_rows.TryGetValue(index, out row))
                {
                    row = new WorksheetRow(_worksheet, index);
                    _rows.Add(index, row);
                }
                return row;
            }
        }

        internal bool TryGet(int index, out WorksheetRow row)
        {
            return _rows.TryGetValue(index, out row);
        }

        internal IEnumerable<WorksheetRow> Items { get { return _rows.Values; } }
    }

    /// <summary>
    /// A worksheet row: its height and its cells.
    /// </summary>
    public class WorksheetRow
    {
        private readonly Worksheet _worksheet;
        private readonly WorksheetCellCollection _cells;
        private int? _height;

        internal WorksheetRow(Worksheet worksheet, int index)
        {
            _worksheet = worksheet;
            Index = index;
            _cells = new WorksheetCellCollection(worksheet, index);
        }

        internal int Index { get; private set; }

        internal bool HasHeight { get { return _height.HasValue; } }

        /// <summary>
        /// The height in twips.
        /// </summary>
        public int Height
        {
            get { return _height ?? _worksheet.DefaultRowHeight; }
            set { _height = value; }
        }

        public WorksheetCellCollection Cells { get { return _cells; } }
    }

    /// <summary>
    /// The cells of a row by column index.
    /// </summary>
    public class WorksheetCellCollection
    {
        private readonly Worksheet _worksheet;
        private readonly int _rowIndex;
        private readonly SortedDictionary<int, WorksheetCell> _cells = new SortedDictionary<int, WorksheetCell>();

        internal WorksheetCellCollection(Worksheet worksheet, int rowIndex)
        {
            _worksheet = worksheet;
            _rowIndex = rowIndex;
        }

        public WorksheetCell this[int columnIndex]
        {
            get
            {
                WorksheetCell cell;
                if (!_cells.TryGetValue(columnIndex, out cell))
                {
                    cell = new WorksheetCell(_worksheet, _rowIndex, columnIndex);
                    _cells.Add(columnIndex, cell);
                }
                return cell;
            }
        }

        internal IEnumerable<WorksheetCell> Items { get { return _cells.Values; } }
    }

    /// <summary>
    /// A worksheet cell: its value and format, and the merged region it lies in.
    /// </summary>
    public class WorksheetCell
    {
        private readonly Worksheet _worksheet;
        private WorksheetCellFormat _cellFormat;

        internal WorksheetCell(Worksheet worksheet, int rowIndex, int columnIndex)
        {
            _worksheet = worksheet;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        internal int RowIndex { get; private set; }

        internal int ColumnIndex { get; private set; }

        /// <summary>
        /// The value: text, a number, a date, a boolean, or null for an empty cell.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// The cell's own format; in a merged region the region's format is laid over it.
        /// </summary>
        public IWorksheetCellFormat CellFormat
        {
            get { return _cellFormat ?? (_cellFormat = new WorksheetCellFormat()); }
        }

        internal WorksheetCellFormat OwnFormat { get { return _cellFormat; } }

        /// <summary>
        /// The merged region the cell lies in, or null.
        /// </summary>
        public WorksheetMergedCellsRegion AssociatedMergedCellsRegion
        {
            get { return _worksheet.MergedCellsRegions.Find(RowIndex, ColumnIndex); }
        }

        public Rect GetBoundsInTwips()
        {
            return _worksheet.GetBoundsInTwips(RowIndex, ColumnIndex, RowIndex, ColumnIndex);
        }
    }
}
