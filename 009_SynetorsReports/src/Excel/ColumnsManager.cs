/*
 * Builds a list of worksheet column widths, in twips, by walking the report and fitting each
 * item's horizontal span onto the columns found so far. Each label, chart, image and tabular
 * placed at a non-negative left contributes its left and right edges as column boundaries. An edge
 * that falls inside an existing column slices that column in two, while an edge within the
 * alignment tolerance of an existing boundary reuses it. Items inside a tabular take their left
 * and width from the tabular's column definitions instead of their own. Leaving a section appends
 * the remaining width when it exceeds the tolerance, and GenerateWidths runs the walk, then writes
 * the widths to the worksheet columns, splitting any that exceed the maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Documents.Excel;

namespace Synetors.Reports.Excel
{   
    internal class ColumnsManager : ReportVisitorBase
    {
        /// <summary>
        /// Maximum column width in 256ths of a character width; the constructor converts it once to
        /// twips, and that value caps the generated columns.
        /// </summary>
        private const Int32 MaxWidthInChar256Ths = 65280;

        private readonly Workbook _workbook;
        private readonly Int32 _maxColumnWidthInTwips;
        /// <summary>
        /// Column widths in twips, from left to right; the running sum of the entries gives each
        /// column's right boundary.
        /// </summary>
        private readonly List<Int64> _columnWidths;
        /// <summary>
        /// Distance in twips within which two edges count as the same boundary; every placement
        /// comparison uses it.
        /// </summary>
        private readonly Int64 _alignmentTolerance;

        /// <summary>
        /// Set between entering and leaving a tabular; while it is set, AddNewItem measures items
        /// through the tabular's columns rather than through their own position.
        /// </summary>
        private Boolean _inTabular;
        private Int64[] _tabularColumns;
        private Int64 _tabularLeft;

        internal List<Int64> ColumnWidths { get { return _columnWidths; } }

        internal ColumnsManager(Report report, Workbook workbook, Int64 alignmentTolerance)
            : base(report)
        {
            _workbook = workbook;
            _maxColumnWidthInTwips = (Int32)Measure.ConvertTo(
                                                _workbook.CharacterWidth256thsToPixels(MaxWidthInChar256Ths), 
                                                Unit.Pixel, 
                                                Unit.Twip);
            _alignmentTolerance = alignmentTolerance;
            _columnWidths = new List<Int64>();
        }

        public override void VisitEnter(Section section)
        {
            DataContract.NotNull(section, "section");
            // A section with zero width takes the design surface width, so that VisitLeave has a
            // width to subtract from.
            if (section.Width.Value == 0)
            {
                section.Width = Report.DesignTimeSettings.DesignSurfaceWidth;
            }
        }

        public override void VisitLeave(Section section)
        {
            DataContract.NotNull(section, "section");
            // Remaining width is the section width minus both page margins (zero when no margin is
            // set) minus every column placed so far; e.g. a width of 12000 with margins of 1000
            // and 1000 and columns summing to 8000 leaves 2000, which is appended as a final
            // column.
            Int64 widthLeft = (Int64)(section.Width.InTwips 
                - (Report.PageSettings.Margin != null ? Report.PageSettings.Margin.Left.InTwips : 0)
                - (Report.PageSettings.Margin != null ? Report.PageSettings.Margin.Right.InTwips : 0)
                - ColumnWidths.Sum());
            if (widthLeft > _alignmentTolerance) ColumnWidths.Add(widthLeft);
        }

        public override void VisitEnter(Tabular tabular)
        {
            DataContract.NotNull(tabular, "tabular");
            // The tabular itself is placed first, as one item spanning its full left and width,
            // before its cells are visited.
            AddNewItem(tabular);
            _inTabular = true;
            _tabularLeft = (Int64)tabular.Left.InTwips;
            // Caches the column widths in twips so that GetCellItemData can sum each cell's span
            // from them.
            _tabularColumns = tabular.ColumnsDefinition.Items.Select(c => (Int64)c.Width.InTwips).ToArray();
        }

        public override void VisitLeave(Tabular tabular)
        {
            _inTabular = false;
            _tabularColumns = null;
            _tabularLeft = 0;
        }

        public override void VisitLeave(Label label)
        {
            AddNewItem(label);
        }

        public override void VisitLeave(Chart chart)
        {
            AddNewItem(chart);
        }

        public override void VisitLeave(Image image)
        {
            AddNewItem(image);
        }
        
        public override void VisitEnter()
        {
            // Walks the whole report with this instance as the visitor; the VisitEnter and
            // VisitLeave overrides fill ColumnWidths along the way.
            var visitor = new VisitedBase(this);
            visitor.Accept(Report);
        }

        /// <summary>
        /// Runs the report walk, then writes each width to the worksheet column at the same
        /// position, converting twips to pixels and then to 256ths of a character width.
        /// </summary>
        internal void GenerateWidths(WorksheetColumnCollection columns)
        {
            VisitEnter();
            // columnNumber advances together with i, so both index the same entry, including after
            // an insert.
            short columnNumber = 0;
            for (var i = 0; i < ColumnWidths.Count; i++)
            {
                var value = ColumnWidths[i];

                // Splits a width over the maximum into a maximum-width column inserted before it,
                // leaving the remainder at the next position, which the loop visits next.
                if (value > _maxColumnWidthInTwips)
                {
                    // E.g. with a maximum M and an entry of M + 500, M is inserted at i, the
                    // original entry moves to i + 1 and becomes 500, and the next pass writes that
                    // 500 as its own column.
                    ColumnWidths.Insert(i, _maxColumnWidthInTwips);                    
                    ColumnWidths[columnNumber + 1] -= _maxColumnWidthInTwips;
                    value = _maxColumnWidthInTwips;
                }

                var charWidth = (Int32)_workbook.PixelsToCharacterWidth256ths(Measure.ConvertTo(value, Unit.Twip, Unit.Pixel));
                columns[columnNumber].Width = charWidth;
                columnNumber++;
            }
        }

        private static Int64 FastAbs(Int64 value)
        {
            if (value < 0)
            {
                return -value;
            }
            return value;
        }

        /// <summary>
        /// Fits one item's span onto the column list: it finds or creates the column where the left
        /// edge starts, then the column where the right edge ends, slicing any column that has
        /// either edge inside it.
        /// </summary>
        private void AddNewItem(ReportItem item)
        {
            // Items at a negative left are left out of the layout entirely.
            if (item.Left.Value < 0)
            {
                return;
            }

            var itemColumnKey = new ItemColumnKey(item);

            if(_inTabular)
            {
                itemColumnKey = GetCellItemData(item);
            }

            // The first item sets up the list with a leading gap column, added only if its left
            // exceeds the tolerance, followed by its own width.
            if (_columnWidths.Count == 0)
            {
                InitializeLayout(itemColumnKey);
                return;
            }
            
            Int64 positionDifference = 0;
            Int64 widthDifference = 0;
            Int64 itemWidthLeft = 0;
            Int32 leftColumnIndex = 0;

            Boolean shouldSlice = false;

            Boolean leftColumnFound = FindInitialColumn(itemColumnKey, ref positionDifference, ref leftColumnIndex, ref shouldSlice);

            if (leftColumnFound)
            {
                if (shouldSlice)
                {
                    // Slicing splits the found column at the item's left edge; the item then
                    // starts in the second half, hence the index increment.
                    SliceAt(leftColumnIndex, positionDifference);
                    leftColumnIndex++;
                }

                short columnSpan = 0;
                Boolean rightColumnFound = FindFinalColumn(itemColumnKey, ref widthDifference, leftColumnIndex, ref shouldSlice, ref columnSpan, ref itemWidthLeft);

                if (rightColumnFound)
                {
                    if (shouldSlice)
                    {
                        // The last spanned column is cut so that its first part ends at the item's
                        // right edge; e.g. columns [1000, 500, 1500] starting at index 1 with
                        // width 1000: 500 is taken, then 1500 overshoots by 1000, giving [1000,
                        // 500, 500, 1000].
                        SliceAt((leftColumnIndex + columnSpan) - 1, widthDifference);
                    }
                }
                else
                {
                    // The item runs past every existing column, so its uncovered remainder (its
                    // width minus the widths it spanned) becomes a new last column.
                    _columnWidths.Add(itemColumnKey.Width - FastAbs(itemWidthLeft));
                }
            }
            else
            {
                // Every column ends more than the tolerance before the item, so positionDifference
                // holds the gap from the last boundary to the item's left; that gap is added as a
                // spacer before the item's own column.
                _columnWidths.Add(FastAbs(positionDifference));
                _columnWidths.Add(itemColumnKey.Width);                
            }
        }

        /// <summary>
        /// Left is the tabular's left plus the widths of all columns before the cell's column;
        /// width is the cell's column plus the next colspan - 1 columns; e.g. columns [100, 200,
        /// 300], column 1, colspan 2 give left + 100 and a width of 200 + 300 = 500.
        /// </summary>
        private ItemColumnKey GetCellItemData(ReportItem item)
        {
            var column = Cell.GetColumn(item);
            var colspan = Cell.GetColumnSpan(item);

            Int64 left = _tabularLeft;
            Int64 width = _tabularColumns[column];

            for (int i = 0; i < column + colspan - 1; i++)
            {
                if (i < column)
                {
                    left += _tabularColumns[i];
                }
                else
                {
                    width += _tabularColumns[i + 1];
                }
            }

            var key = new ItemColumnKey(item) { Left = left, Width = width };

            return key;
        }

        private void InitializeLayout(ItemColumnKey itemColumnKey)
        {
            if (itemColumnKey.Left > _alignmentTolerance)
            {
                _columnWidths.Add(itemColumnKey.Left);
            }
            _columnWidths.Add(itemColumnKey.Width);
        }

        /// <summary>
        /// Scans boundaries from left to right for the item's left edge; it returns with index at
        /// the column the item starts in and slice set when that edge lies inside the column, and
        /// returns false when every column ends before it.
        /// </summary>
        private bool FindInitialColumn(ItemColumnKey itemColumnKey, ref Int64 positionDifference, ref Int32 index, ref Boolean slice)
        {
            Boolean columnFound = false;
            slice = false;
            Int64 currentPositionsSum = 0;

            // A left edge within tolerance of zero snaps to zero; this changes the key that was
            // passed in.
            if (itemColumnKey.Left < _alignmentTolerance)
            {
                itemColumnKey.Left = 0;
            }

            foreach (Int64 columnWidth in _columnWidths)
            {
                positionDifference = (currentPositionsSum + columnWidth) - itemColumnKey.Left;

                // The column ends more than the tolerance before the item's left edge, so the item
                // starts further right.
                if (positionDifference < _alignmentTolerance && -positionDifference > _alignmentTolerance)
                {
                    currentPositionsSum += columnWidth;
                    index++;
                }
                else if (positionDifference > _alignmentTolerance)
                {
                    // E.g. columns [1000, 2000], left 1500, tolerance 50: the first column gives
                    // -500 and is skipped, and the second gives 1500, which is not 2000, so that
                    // column is sliced into 500 and 1500.
                    columnFound = true;
                    if (positionDifference == columnWidth) // --> left is perfectly aligned with an existing column
                    {
                        break;
                    }
                    else
                    {
                        // not aligned in the context of alignmentThreshold
                        slice = true;
                        break;
                    }
                }
                else
                {
                    // The column's end is within tolerance of the item's left, so the item starts
                    // in the following column; index may then equal the count, in which case
                    // FindFinalColumn finds nothing and the whole width is appended.
                    columnFound = true;
                    index++;
                    break;
                }
            }
            return columnFound;
        }

        /// <summary>
        /// Adds column widths from index onward into totalWidth, counting them in colspan, until
        /// the item's width is reached; slice is set when the last counted column overshoots the
        /// right edge by more than the tolerance, and widthDifference then holds that overshoot.
        /// </summary>
        private bool FindFinalColumn(ItemColumnKey itemColumnKey, ref Int64 widthDifference, Int32 index, ref Boolean slice, ref short colspan, ref long totalWidth)
        {
            var rightColumnFound = false;
            slice = false;

            for (int i = index; i < _columnWidths.Count; i++)
            {
                colspan++;
                var columnWidth = _columnWidths[i];

                widthDifference = (totalWidth + columnWidth) - itemColumnKey.Width;
                if (widthDifference < _alignmentTolerance && -widthDifference > _alignmentTolerance)
                {
                    totalWidth += columnWidth;
                }
                else if (widthDifference > _alignmentTolerance)
                {
                    rightColumnFound = true;
                    slice = true;
                    break;
                }
                else
                {
                    rightColumnFound = true;
                    break;
                }
            }
            return rightColumnFound;
        }

        /// <summary>
        /// Keeps width - newWidth at index and inserts newWidth right after it, so the total width
        /// is unchanged.
        /// </summary>
        private void SliceAt(Int32 index, Int64 newWidth)
        {
            var columnWidth = _columnWidths[index];
            _columnWidths[index] = columnWidth - newWidth;
            _columnWidths.Insert(index + 1, newWidth);
        }
    }
}
