namespace Synetors.Documents.Excel
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// The merged regions of a worksheet. No two regions share a cell.
    /// </summary>
    public class WorksheetMergedCellsRegionCollection : IEnumerable<WorksheetMergedCellsRegion>
    {
        private readonly Worksheet _worksheet;
        private readonly List<WorksheetMergedCellsRegion> _regions = new List<WorksheetMergedCellsRegion>();

        /// <summary>
        /// The region of each merged cell, by row and column.
        /// </summary>
        private readonly Dictionary<long, WorksheetMergedCellsRegion> _regionOfCell = new Dictionary<long, WorksheetMergedCellsRegion>();

        internal WorksheetMergedCellsRegionCollection(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        /// <summary>
        /// Whether any cell of the block from the first to the last row and column lies in a
        /// merged region.
        /// </summary>
        public bool IsOverlappingWithMergedRegion(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            for (int row = firstRow; row <= lastRow; row++)
            {
                for (int column = firstColumn; column <= lastColumn; column++)
                {
                    if (_regionOfCell.ContainsKey(Key(row, column)))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Merges the block from the first to the last row and column; it must not overlap a
        /// merged region.
        /// </summary>
        public WorksheetMergedCellsRegion Add(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            if (IsOverlappingWithMergedRegion(firstRow, firstColumn, lastRow, lastColumn))
                throw new InvalidOperationException("The region overlaps a merged region of the worksheet.");

            var region = new WorksheetMergedCellsRegion(_worksheet, firstRow, firstColumn, lastRow, lastColumn);
            _regions.Add(region);
            for (int row = firstRow; row <= lastRow; row++)
            {
                for (int column = firstColumn; column <= lastColumn; column++)
                    _regionOfCell.Add(Key(row, column), region);
            }
            return region;
        }

        /// <summary>
        /// Unmerges the region; its cells keep their own values and formats.
        /// </summary>
        public void Remove(WorksheetMergedCellsRegion region)
        {
            if (!_regions.Remove(region))
                return;
            for (int row = region.FirstRow; row <= region.LastRow; row++)
            {
                for (int column = region.FirstColumn; column <= region.LastColumn; column++)
                    _regionOfCell.Remove(Key(row, column));
            }
        }

        internal WorksheetMergedCellsRegion Find(int row, int column)
        {
            WorksheetMergedCellsRegion region;
            return _regionOfCell.TryGetValue(Key(row, column), out region) ? region : null;
        }

        public IEnumerator<WorksheetMergedCellsRegion> GetEnumerator()
        {
            return _regions.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static long Key(int row, int column)
        {
            return ((long)row << 32) | (uint)column;
        }
    }

    /// <summary>
    /// A block of merged cells, shown as one cell: its value is that of its first cell, and its
    /// format is laid over the format of each of its cells, the borders on its outer edges.
    /// </summary>
    public class WorksheetMergedCellsRegion
    {
        private readonly Worksheet _worksheet;
        private readonly WorksheetCellFormat _cellFormat = new WorksheetCellFormat();

        internal WorksheetMergedCellsRegion(Worksheet worksheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            _worksheet = worksheet;
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        public int FirstRow { get; private set; }

        public int FirstColumn { get; private set; }

        public int LastRow { get; private set; }

        public int LastColumn { get; private set; }

        public IWorksheetCellFormat CellFormat { get { return _cellFormat; } }

        internal WorksheetCellFormat OwnFormat { get { return _cellFormat; } }

        public object Value
        {
            get { return _worksheet.Rows[FirstRow].Cells[FirstColumn].Value; }
            set { _worksheet.Rows[FirstRow].Cells[FirstColumn].Value = value; }
        }

        public Rect GetBoundsInTwips()
        {
            return _worksheet.GetBoundsInTwips(FirstRow, FirstColumn, LastRow, LastColumn);
        }
    }
}
