/*
 * Cuts a section instance at a given height into a head section, which is returned, and a tail,
 * which stays in the same Section object and is moved up. Split moves items that fit wholly above
 * the cut into a new head section, cuts tables by rows, and leaves empty flagged copies in the
 * head for other breakable items; everything else stays in the tail with recomputed tops. While
 * _inHead is true the shared helpers update the head step and head finished-items map, otherwise
 * the tail ones. Each head step is folded into an accumulated record, so repeated Split calls on
 * the same section continue from the previous cut. NotifyNewInstanceToSplit must name the section
 * first and resets that state when the section changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Synetors.Models.Data;

namespace Synetors.Reports.Engine.Measuring
{
    using Synetors.Reports.Instance;

    /// <summary>
    /// Its fields hold split state for the section last passed to NotifyNewInstanceToSplit and
    /// persist between Split calls on that section.
    /// </summary>
    internal class DisplacementManagerForSplit
    {
        /// <summary>
        /// Section being cut; after each Split it is the tail, so the next call cuts what is left.
        /// </summary>
        private Section _currentContainer;
        /// <summary>
        /// Head produced by the latest Split; AdjustContainerHeight sizes it while _inHead is true.
        /// </summary>
        private Section _splittedSection;
        /// <summary>
        /// First non-breakable item crossing the cut, or null; when set, the head ends at its top
        /// and the tail is shifted so this item starts at zero.
        /// </summary>
        private ReportItem _firstConlfictItem;
        private Rect _firstConlfictRect;
        /// <summary>
        /// Full content height; drives IsBreakable and the 5% thresholds in Split and
        /// AdjustContainerHeight.
        /// </summary>
        private double _contentAvailableHeight;
        private double _splitHeight;
        /// <summary>
        /// Progress of the head being built; PreviousState exposes it and it is folded into
        /// _accumulated.
        /// </summary>
        private DisplacementProgressInfo _currentStepHead;
        private DisplacementProgressInfo _currentStepTail;
        /// <summary>
        /// Running totals across successive splits of the same section; its instance line converts
        /// recorded bottoms into tail coordinates.
        /// </summary>
        private DisplacementProgressInfo _accumulated;
        /// <summary>
        /// Selects whether the helpers update head or tail state; true only while Split fills the
        /// head.
        /// </summary>
        private bool _inHead;
        /// <summary>
        /// Items that ended inside a head, with the accumulated instance line at that moment and
        /// their rect; used to place later items and to size containers.
        /// </summary>
        private readonly IDictionary<ReportItem, FinishedControlInfo> _finishedItemsHead = new Dictionary<ReportItem, FinishedControlInfo>();
        /// <summary>
        /// Same record for items finished in the tail; cleared before each tail pass and consulted
        /// before the head map.
        /// </summary>
        private readonly IDictionary<ReportItem, FinishedControlInfo> _finishedItemsTail = new Dictionary<ReportItem, FinishedControlInfo>();

        public DisplacementManagerForSplit()
        {
            _currentStepHead = new DisplacementProgressInfo { SplittedItems = new Dictionary<Synetors.Reports.ReportItem, Rect>() };
            _currentStepTail = new DisplacementProgressInfo { SplittedItems = new Dictionary<Synetors.Reports.ReportItem, Rect>() };
            _accumulated = new DisplacementProgressInfo { SplittedItems = new Dictionary<Synetors.Reports.ReportItem, Rect>() };
        }

        /// <summary>
        /// Must be called before Split, which reads _currentContainer. Passing the same section
        /// again keeps accumulated progress and finished maps, so the next Split continues from the
        /// previous cut; a different section resets them.
        /// </summary>
        public void NotifyNewInstanceToSplit(Section section)
        {
            if (section != _currentContainer)
            {
                _currentContainer = section;
                _accumulated = new DisplacementProgressInfo();
                _currentStepHead = new DisplacementProgressInfo();
                _currentStepTail = new DisplacementProgressInfo();
                _finishedItemsHead.Clear();
                _finishedItemsTail.Clear();
            }
        }

        /// <summary>
        /// Returns the head and leaves the tail in the current container. Returns the container
        /// itself when it already fits, and null when it cannot be cut here. maxAvailHeight is the
        /// full content height.
        /// </summary>
        public Section Split(double maxAvailHeight, double splitHeight)
        {
            _contentAvailableHeight = maxAvailHeight;
            _splitHeight = splitHeight;
            // An unsplit section no taller than the cut fits whole: a 300px section with a 500px
            // cut is returned as is, with no state changed.
            if (!_currentContainer.SplittedItem && _currentContainer.HeightInPx <= splitHeight)
                return _currentContainer;
            // && binds tighter than ||, so null comes back when a split piece's safe height is
            // under the cut, when the section is not breakable, or when the cut is under 5% of the
            // available height (under 50 with 1000 available).
            if (_currentContainer.SplittedItem && _currentContainer.SafeHeight < splitHeight || (!IsBreakable(_currentContainer, _contentAvailableHeight) || splitHeight < _contentAvailableHeight * 0.05))
                return null;
            // Only non-breakable items crossing the cut count; sorted by top, the first gives the
            // highest point where the head must end.
            IEnumerable<ReportItem> conflicts = GetConflicts(_currentContainer, splitHeight);
            _firstConlfictItem = conflicts.FirstOrDefault();
            double conflictHeight = splitHeight;
            // With a conflict, only items starting above its top are considered for the head, so
            // the conflicting item and everything at or below its top stay whole in the tail.
            if (_firstConlfictItem != null)
            {
                conflictHeight = _firstConlfictItem.InstanceRect.Top;
                _firstConlfictRect = _firstConlfictItem.InstanceRect;
            }
            // CreateNewEmptyReportItemBasedOn must yield a Section here; any other result throws.
            _splittedSection = _currentContainer.CreateNewEmptyReportItemBasedOn() as Section;
            if (_splittedSection == null)
                throw new InternalEngineException();
            _inHead = true;
            // The head step starts from the definition line reached by earlier splits, so
            // definition space already consumed is not counted twice.
            _currentStepHead = new DisplacementProgressInfo { SplittedItems = new Dictionary<Synetors.Reports.ReportItem, Rect>(), LastDefinitionProgressLine = _accumulated.LastDefinitionProgressLine };
            // Starts at the full cut; AdjustContainerHeight later sets the real height, which is
            // then clamped to the cut.
            _splittedSection.HeightInPx = splitHeight;
            _splittedSection.SplittedItem = true;
            // ToList snapshots the items because the loop removes some from the container.
            foreach (ReportItem reportItem in _currentContainer.Items.Where(item => item.InstanceRect.Top < conflictHeight).ToList())
            {
                // Pieces of earlier splits skip the fit test and go straight to the splitting and
                // breaking checks below.
                if (!reportItem.SplittedItem)
                {
                    // An unsplit item ending at or above the cut moves whole to the head and is
                    // recorded as finished there.
                    if (reportItem.InstanceRect.Bottom <= splitHeight)
                    {
                        _currentContainer.Items.Remove(reportItem);
                        _splittedSection.Items.Add(reportItem);
                        NotifyControlMeasures(reportItem);
                        continue;
                    }
                }
                if (IsSplittable(reportItem))
                {
                    // The cut is passed relative to the table's own top: a table at 400 with a 600
                    // cut is split 200 into it. A null head part leaves the whole table in the
                    // tail, so it is flagged as a continuation.
                    ReportItem headPart = Split(reportItem, splitHeight - reportItem.InstanceRect.Top, _contentAvailableHeight);
                    if (headPart != null)
                    {
                        _splittedSection.Items.Add(headPart);
                        NotifyControlMeasures(headPart);
                    }
                    else
                        reportItem.Continuation = true;
                }
                else if (IsBreakable(reportItem, _contentAvailableHeight))
                {
                    // A breakable non-table item gets an empty flagged copy in the head, while the
                    // original stays in the tail as a continuation; items neither splittable nor
                    // breakable stay in the container for the tail.
                    ReportItem headPart = reportItem.CreateNewEmptyReportItemBasedOn();
                    headPart.SplittedItem = true;
                    reportItem.Continuation = true;
                    _splittedSection.Items.Add(headPart);
                    NotifyControlMeasures(headPart);
                }
            }
            // Sizes the head and folds the head step into _accumulated; it must run before _inHead
            // is cleared.
            AdjustContainerHeight();
            // The head never exceeds the requested cut, even if progress lines ran past it.
            _splittedSection.HeightInPx = System.Math.Min(splitHeight, _splittedSection.HeightInPx);
            _inHead = false;
            // Tail finished items are rebuilt on every split, while head ones persist across
            // splits of the same section for predecessor lookups.
            _finishedItemsTail.Clear();
            _currentStepTail = new DisplacementProgressInfo { SplittedItems = new Dictionary<Synetors.Reports.ReportItem, Rect>(), LastDefinitionProgressLine = _currentStepHead.LastDefinitionProgressLine };
            // Items are placed in container order; this matters because ComputeControlTop looks up
            // predecessors already recorded in the tail map.
            foreach (ReportItem reportItem in _currentContainer.Items.ToArray())
                AdjustControlTop(reportItem);
            _currentContainer.Continuation = true;
            Section section = _currentContainer;
            // The tail first gets the old height minus the head; AdjustContainerHeight may then
            // replace it from tail progress when the tail recorded items.
            section.HeightInPx = section.HeightInPx - _splittedSection.HeightInPx;
            AdjustContainerHeight();
            return _splittedSection;
        }

        public ReportItem Container
        {
            get { return _currentContainer; }
        }

        public DisplacementProgressInfo AccumulatedState
        {
            get { return _accumulated; }
        }

        /// <summary>
        /// Tail step of the latest Split.
        /// </summary>
        public DisplacementProgressInfo CurrentSate
        {
            get { return _currentStepTail; }
        }

        /// <summary>
        /// Head step of the latest Split.
        /// </summary>
        public DisplacementProgressInfo PreviousState
        {
            get { return _currentStepHead; }
        }

        /// <summary>
        /// Only items finished in the latest tail pass; head ones are not exposed.
        /// </summary>
        public IDictionary<ReportItem, FinishedControlInfo> FinishedItems
        {
            get
            {
                return _finishedItemsTail;
            }
        }

        /// <summary>
        /// Dispatches to the table overload; any other type yields null.
        /// </summary>
        private static ReportItem Split(ReportItem itemToSplit, double splitHeight, double maxHeight)
        {
            Table table = itemToSplit as Table;
            if (table != null)
                return Split(table, splitHeight, maxHeight);
            return null;
        }

        /// <summary>
        /// Moves the leading records into a new head table and keeps the rest, preceded by copies
        /// of the header rows, in the original table as the tail. splitHeight is measured from the
        /// table's top; maxHeight is the full available height. Returns null when the table should
        /// move whole.
        /// </summary>
        private static Table Split(Table table, double splitHeight, double maxHeight)
        {
            IEnumerable<TableRecord> headerRecords = table.Records.Where(row => row.RelatedTabularRow.Type == RowType.Header);
            double headersHeight = headerRecords.Any() ? headerRecords.Sum(row => row.HeightInPx) : 0.0;
            TableRecord firstDataRecord = table.Records.FirstOrDefault(row => !(row.RelatedTabularRow.Type == RowType.Header));
            double firstDataHeight = firstDataRecord != null ? firstDataRecord.maxHeight : 0.0;
            // Smallest useful piece: headers, one data row, both borders and one grid line.
            // Headers 20, first row 15, borders 1 and 1, grid 1 gives 38.
            double minTableHeight = headersHeight + firstDataHeight + table.BorderThickness.Top.InPixels + table.BorderThickness.Bottom.InPixels + table.GridLinesThickness.InPixels;
            // Rows must end above the bottom border and half a grid line; a cut of 100 with border
            // 1 and grid 2 leaves 98 for rows.
            double rowSplitHeight = splitHeight - table.BorderThickness.Bottom.InPixels - table.GridLinesThickness.InPixels / 2.0;
            // Last record whose bottom, using its maxHeight, fits in that space.
            TableRecord lastHeadRecord = table.Records.LastOrDefault(row => row.InstanceRect.Top + row.maxHeight <= rowSplitHeight);
            // When the minimum does not fit the cut: if it fits a full page, null moves the table
            // to the tail (cut 30, minimum 38, page 500); otherwise the head takes the records
            // that fit within the minimum height.
            if (minTableHeight > splitHeight)
            {
                if (minTableHeight < maxHeight)
                    return null;
                DataCollection<TableRecord> records = table.Records;
                lastHeadRecord = records.LastOrDefault(row => row.InstanceRect.Top + row.maxHeight <= minTableHeight);
            }
            // If nothing fits, the head still takes the first data row, or the last record when
            // there is none, so the head is not left empty.
            if (lastHeadRecord == null)
                lastHeadRecord = firstDataRecord ?? table.Records.LastOrDefault();
            Table headTable = CreateBasedOn(table);
            // Both parts stack rows from just under the top border and half a grid line.
            double headBottom = table.BorderThickness.Top.InPixels + table.GridLinesThickness.InPixels / 2.0;
            double tailBottom = headBottom;
            // Iterates a copy because records are removed from and inserted into table.Records.
            List<TableRecord> allRecords = table.Records.ToList();
            List<TableRecord> headers = new List<TableRecord>();
            foreach (TableRecord record in allRecords)
            {
                // Headers are collected in order, including those that move to the head, so they
                // can be repeated at the top of the tail.
                if (record.RelatedTabularRow.Type == RowType.Header)
                    headers.Add(record);
                // Head rows are renumbered in head order and stacked; lastHeadRecord is renumbered
                // too once it moves, so later comparisons use its head index.
                if (record.Row <= lastHeadRecord.Row)
                {
                    table.Records.Remove(record);
                    record.Row = headTable.Records.Count;
                    record.PositionYInPx = headBottom;
                    headBottom = record.InstanceRect.Bottom;
                    headTable.Records.Add(record);
                }
                else
                {
                    // Before the first tail row, copies of the headers seen so far are inserted at
                    // the top of the tail, but only when a page can hold more than the headers.
                    if (record.Row == lastHeadRecord.Row + 1 && maxHeight > headersHeight)
                    {
                        int index = 0;
                        foreach (TableRecord headerCopy in headers.Select(header => header.CreateNewEmptyReportItemBasedOn()).OfType<TableRecord>())
                        {
                            table.Records.Insert(index++, headerCopy);
                            headerCopy.PositionYInPx = tailBottom;
                            tailBottom = headerCopy.InstanceRect.Bottom;
                        }
                    }
                    // Renumbers tail rows past the header copies: with one header and rows 0 to 10
                    // cut after row 4, the head holds 5 records and row 5 becomes 5 + 1 - 5 = 1,
                    // right after the copied header.
                    record.Row += headers.Count - headTable.Records.Count;
                    record.PositionYInPx = tailBottom;
                    tailBottom = record.InstanceRect.Bottom;
                }
            }
            // Each part's height is its last row bottom plus half a grid line and the bottom
            // border.
            headTable.HeightInPx = headBottom + table.GridLinesThickness.InPixels / 2.0 + table.BorderThickness.Bottom.InPixels;
            headTable.SplittedItem = true;
            table.HeightInPx = tailBottom + table.GridLinesThickness.InPixels / 2.0 + table.BorderThickness.Bottom.InPixels;
            // The original table object becomes the tail continuation; the new one is the head.
            table.Continuation = true;
            return headTable;
        }

        /// <summary>
        /// Copies layout and style, including column widths and row heights, but no records; the
        /// table split moves records in.
        /// </summary>
        private static Table CreateBasedOn(Table table)
        {
            Table copy = new Table(table.RelatedTabular);
            copy.PositionXInPx = table.PositionXInPx;
            copy.PositionYInPx = table.PositionYInPx;
            copy.WidthInPx = table.Width;
            copy.HeightInPx = table.Height;
            copy.ZIndex = table.ZIndex;
            copy.BorderColor = table.BorderColor;
            copy.BorderThickness = table.BorderThickness;
            copy.GridLinesColor = table.GridLinesColor;
            copy.GridLinesThickness = table.GridLinesThickness;
            copy.BelongsToPageHeader = table.BelongsToPageHeader;
            copy.BelongsToPageFooter = table.BelongsToPageFooter;
            copy.RequiresPostProcessing = table.RequiresPostProcessing;
            copy.IsSearchable = table.IsSearchable;
            copy.ColumnsCount = table.ColumnsCount;
            copy.Continuation = table.Continuation;
            foreach (double columnWidth in table.ColumnWidths)
            {
                copy.ColumnWidths.Add(columnWidth);
            }
            foreach (double rowHeight in table.RowHeights)
            {
                copy.RowHeights.Add(rowHeight);
            }
            return copy;
        }

        /// <summary>
        /// Tables may always be cut; any item taller than the page, by instance or definition
        /// height, may be; group sections unless they keep together; detail, report header and
        /// report footer sections may; labels, images and charts unless they keep together;
        /// anything else, including other section kinds, may not.
        /// </summary>
        private static bool IsBreakable(ReportItem item, double contentAvailableHeight)
        {
            Table table = item as Table;
            if (table != null)
                return true;
            if (item.InstanceRect.Height > contentAvailableHeight || item.DefinitionRect.Height > contentAvailableHeight)
                return true;
            Section section = item as Section;
            if (section != null)
            {
                GroupSection relatedSection = section.RelatedSection as GroupSection;
                if (relatedSection != null)
                    return !relatedSection.KeepTogether;
                if ((section.RelatedSection is DetailSection || section.RelatedSection is ReportHeaderSection) || section.RelatedSection is ReportFooterSection)
                    return true;
            }
            Label label = item as Label;
            if (label != null)
                return !label.RelatedLabel.KeepTogether;
            Image image = item as Image;
            if (image != null)
                return !image.RelatedImage.KeepTogether;
            Chart chart = item as Chart;
            return chart != null && !chart.RelatedChart.KeepTogether;
        }

        /// <summary>
        /// Only tables are cut into two real parts; other breakable items leave an empty copy in
        /// the head instead.
        /// </summary>
        private static bool IsSplittable(ReportItem item)
        {
            return item is Table;
        }

        /// <summary>
        /// Items the line would cut but may not: non-breakable, starting above it and ending below
        /// it. The query is lazy and reads _contentAvailableHeight when enumerated.
        /// </summary>
        private IEnumerable<ReportItem> GetConflicts(Section section, double splitHeight)
        {
            return section.Items.Where(item =>
            {
                if (!IsBreakable(item, _contentAvailableHeight))
                {
                    if (item.InstanceRect.Top < splitHeight)
                        return item.InstanceRect.Bottom > splitHeight;
                }
                return false;
            }).OrderBy(item => item.InstanceRect.Top);
        }

        /// <summary>
        /// The top must be set before NotifyControlMeasures, which reads the item's rect to advance
        /// progress.
        /// </summary>
        private void AdjustControlTop(ReportItem control)
        {
            control.PositionYInPx = ComputeControlTop(control);
            NotifyControlMeasures(control);
        }

        /// <summary>
        /// Sizes the head while _inHead is true, otherwise the tail, from step progress and
        /// finished-item records.
        /// </summary>
        private void AdjustContainerHeight()
        {
            if (_inHead)
            {
                // The highest remaining item in definition order bounds the blank definition space
                // the head can still absorb; with none left, the head section's definition height
                // is used.
                ReportItem controlWithMinDefinitionTop = _currentContainer.Items.OrderBy(item => item.DefinitionRect.Top).FirstOrDefault();
                double definitionTop = controlWithMinDefinitionTop == null ? _splittedSection.DefinitionRect.Height : controlWithMinDefinitionTop.DefinitionRect.Top;
                double gap = definitionTop - _currentStepHead.LastDefinitionProgressLine;
                double advance = System.Math.Min(_splitHeight - _currentStepHead.LastInstanceProgressLine, gap);
                if (advance > _contentAvailableHeight * 0.05)
                {
                    _currentStepHead.LastDefinitionProgressLine = _currentStepHead.LastDefinitionProgressLine + advance;
                    _currentStepHead.LastInstanceProgressLine = _currentStepHead.LastInstanceProgressLine + advance;
                }
                // Split flags the head as a split piece before this runs, so with items its height
                // comes from the head instance line.
                if (_currentStepHead.ItemCount > 0)
                {
                    if (_splittedSection.SplittedItem)
                        _splittedSection.HeightInPx = _currentStepHead.LastInstanceProgressLine;
                    else
                    {
                        ReportItem bottomMostControl = GetBottomMostControl();
                        FinishedControlInfo finished = _finishedItemsHead[bottomMostControl];
                        _splittedSection.HeightInPx = finished.AccumulatedInstanceProgress + finished.InstanceRect.Bottom + (_currentContainer.DefinitionRect.Height - bottomMostControl.DefinitionRect.Bottom) - _accumulated.LastInstanceProgressLine;
                    }
                }
                // Without a cut table in the head, the whole head height is safe; otherwise the
                // safe height stays at the lowest bottom of a cut table.
                if (_currentStepHead.SplittedItemCount <= 0)
                    _currentStepHead.SafeHeight = _splittedSection.HeightInPx;
                _splittedSection.SafeHeight = _currentStepHead.SafeHeight;
                // Folding head progress into _accumulated here sets the baseline the tail pass and
                // the next split measure from.
                _accumulated.Accumulate(_currentStepHead);
            }
            else
            {
                // The tail is only resized when it recorded items; otherwise it keeps the height
                // Split set.
                if (_currentStepTail.ItemCount > 0)
                {
                    if (_currentContainer.SplittedItem)
                        _currentContainer.HeightInPx = _currentStepTail.LastInstanceProgressLine;
                    else
                    {
                        // For an unsplit container, height is projected from the lowest finished
                        // item: its recorded bottom plus the progress at that time, plus the
                        // definition space below it, minus the current accumulated instance line;
                        // the tail record wins over the head one.
                        ReportItem bottomMostControl = GetBottomMostControl();
                        FinishedControlInfo finished = !_finishedItemsTail.ContainsKey(bottomMostControl)
                            ? _finishedItemsHead[bottomMostControl]
                            : _finishedItemsTail[bottomMostControl];
                        _currentContainer.HeightInPx = finished.AccumulatedInstanceProgress + finished.InstanceRect.Bottom + (_currentContainer.DefinitionRect.Height - bottomMostControl.DefinitionRect.Bottom) - _accumulated.LastInstanceProgressLine;
                    }
                }
                // Same safe-height rule as for the head.
                if (_currentStepTail.SplittedItemCount <= 0)
                    _currentStepTail.SafeHeight = _currentContainer.HeightInPx;
                // The container takes the tail step's safe height.
                _currentContainer.SafeHeight = _currentStepTail.SafeHeight;
            }
        }

        /// <summary>
        /// Gives an item's top in its destination: unchanged in the head, relative to the cut in
        /// the tail.
        /// </summary>
        private double ComputeControlTop(ReportItem control)
        {
            if (_inHead)
            {
                return control.InstanceRect.Top;
            }
            // Continuation tables start at the tail's top; other continuations keep their
            // definition offset past the definition already consumed, so definition top 700 after
            // 550 consumed gives 150.
            if (control.Continuation)
            {
                if (IsSplittable(control))
                    return 0.0;
                return control.DefinitionRect.Top - _accumulated.LastDefinitionProgressLine;
            }
            // With a conflict, every remaining tail item moves up by the conflict's top, so the
            // conflicting item starts at zero and relative spacing is kept.
            if (_firstConlfictItem != null)
            {
                return control.InstanceRect.Top - _firstConlfictRect.Top;
            }
            // Otherwise the item is placed below the finished item just above it in the
            // definition, keeping the definition gap between them.
            ReportItem predecessor = GetPredecessor(control.RelatedReportItem);
            if (predecessor != null)
            {
                if (!_finishedItemsTail.ContainsKey(predecessor))
                {
                    FinishedControlInfo finishedHead = _finishedItemsHead[predecessor];
                    return finishedHead.AccumulatedInstanceProgress + finishedHead.InstanceRect.Bottom + (control.DefinitionRect.Top - predecessor.DefinitionRect.Bottom) - _accumulated.LastInstanceProgressLine - HiddenHeightHead(predecessor.RelatedReportItem, control.RelatedReportItem);
                }
                // Same projection from a predecessor finished earlier in this tail pass.
                FinishedControlInfo finishedTail = _finishedItemsTail[predecessor];
                return finishedTail.AccumulatedInstanceProgress + finishedTail.InstanceRect.Bottom + (control.DefinitionRect.Top - predecessor.DefinitionRect.Bottom) - _accumulated.LastInstanceProgressLine - HiddenHeightTail(predecessor.RelatedReportItem, control.RelatedReportItem);
            }
            // With no predecessor, the item moves up by the head's instance line.
            return control.InstanceRect.Top - _currentStepHead.LastInstanceProgressLine;
        }

        /// <summary>
        /// Advances the head or tail step for an item just placed, and records unsplit items as
        /// finished along with the accumulated instance line at that moment.
        /// </summary>
        private void NotifyControlMeasures(ReportItem control)
        {
            if (_inHead)
            {
                _currentStepHead.ItemCount = _currentStepHead.ItemCount + 1;
                if (control.SplittedItem)
                {
                    // A cut table's head part: safe height becomes the lowest such bottom so far,
                    // and the progress lines reach its definition top and instance bottom.
                    if (IsSplittable(control))
                    {
                        _currentStepHead.SafeHeight = _currentStepHead.SplittedItemCount > 0 ? System.Math.Min(_currentStepHead.SafeHeight, control.InstanceRect.Bottom) : control.InstanceRect.Bottom;
                        _currentStepHead.LastDefinitionProgressLine = System.Math.Max(_currentStepHead.LastDefinitionProgressLine, control.DefinitionRect.Top);
                        _currentStepHead.LastInstanceProgressLine = System.Math.Max(_currentStepHead.LastInstanceProgressLine, control.InstanceRect.Bottom);
                        _currentStepHead.SplittedItemCount = _currentStepHead.SplittedItemCount + 1;
                    }
                    else
                    {
                        // An empty breakable copy fills the head to the cut: definition progress
                        // reaches its definition top plus the part above the cut. Instance top
                        // 400, definition top 350, cut 600: the lines reach at least 550 and 600.
                        _currentStepHead.LastDefinitionProgressLine = System.Math.Max(_currentStepHead.LastDefinitionProgressLine, control.DefinitionRect.Top + (_splitHeight - control.InstanceRect.Top));
                        _currentStepHead.LastInstanceProgressLine = System.Math.Max(_currentStepHead.LastInstanceProgressLine, _splitHeight);
                        _currentStepHead.BreakedItemCount = _currentStepHead.BreakedItemCount + 1;
                    }
                }
                else
                {
                    // A whole item moves both lines to its bottoms and is stored for predecessor
                    // and bottom-most lookups.
                    _currentStepHead.LastDefinitionProgressLine = System.Math.Max(_currentStepHead.LastDefinitionProgressLine, control.DefinitionRect.Bottom);
                    _currentStepHead.LastInstanceProgressLine = System.Math.Max(_currentStepHead.LastInstanceProgressLine, control.InstanceRect.Bottom);
                    _finishedItemsHead[control] = new FinishedControlInfo { AccumulatedInstanceProgress = _accumulated.LastInstanceProgressLine, InstanceRect = control.InstanceRect };
                    _currentStepHead.FinishedItemCount = _currentStepHead.FinishedItemCount + 1;
                }
            }
            else
            {
                _currentStepTail.ItemCount = _currentStepTail.ItemCount + 1;
                // In the tail, bottoms are read after ComputeControlTop has moved the item.
                _currentStepTail.LastInstanceProgressLine = System.Math.Max(_currentStepTail.LastInstanceProgressLine, control.InstanceRect.Bottom);
                if (control.SplittedItem)
                {
                    _currentStepTail.SafeHeight = _currentStepTail.SplittedItemCount > 0 ? System.Math.Min(_currentStepTail.SafeHeight, control.InstanceRect.Bottom) : control.InstanceRect.Bottom;
                    // A split piece in the tail sets the definition line to its own top rather
                    // than a maximum, so the last one recorded wins.
                    _currentStepTail.LastDefinitionProgressLine = control.DefinitionRect.Top;
                    _currentStepTail.SplittedItemCount = _currentStepTail.SplittedItemCount + 1;
                }
                else
                {
                    _currentStepTail.LastDefinitionProgressLine = System.Math.Max(_currentStepTail.LastDefinitionProgressLine, control.DefinitionRect.Bottom);
                    _finishedItemsTail[control] = new FinishedControlInfo { AccumulatedInstanceProgress = _accumulated.LastInstanceProgressLine, InstanceRect = control.InstanceRect };
                    _currentStepTail.FinishedItemCount = _currentStepTail.FinishedItemCount + 1;
                }
            }
        }

        private ReportItem GetPredecessor(Synetors.Reports.ReportItem controlDefinition)
        {
            // Picks the finished item placed directly above the target with no other finished item
            // in between, ordered by where the target would land. Uses <= here and in the tail
            // query below.
            ReportItem headPredecessor = _finishedItemsHead.Keys.Where(control =>
            {
                // The candidate ends above the target in the definition, and no other finished
                // head item sits wholly between them.
                return control.DefinitionRect.Bottom <= controlDefinition.DefinitionRect.Top && !_finishedItemsHead.Keys.Any(between =>
                {
                    Rect rect = between.DefinitionRect;
                    if (rect.Top >= control.DefinitionRect.Bottom)
                    {
                        rect = between.DefinitionRect;
                        return rect.Bottom <= controlDefinition.DefinitionRect.Top;
                    }
                    return false;
                });
            }).OrderByDescending(control =>
            {
                // Candidates are ranked by projected target top, then by instance bottom, both
                // descending.
                FinishedControlInfo finished = _finishedItemsHead[control];
                return finished.AccumulatedInstanceProgress + finished.InstanceRect.Bottom + (controlDefinition.DefinitionRect.Top - control.DefinitionRect.Bottom) - _accumulated.LastInstanceProgressLine;
            }).ThenByDescending(item => item.InstanceRect.Bottom).FirstOrDefault();
            // In the head only head items count; in the tail a tail predecessor is preferred, with
            // the head one as fallback.
            if (_inHead)
                return headPredecessor;
            ReportItem tailPredecessor = _finishedItemsTail.Keys.Where(control =>
            {
                return control.DefinitionRect.Bottom <= controlDefinition.DefinitionRect.Top && !_finishedItemsTail.Keys.Any(between =>
                {
                    Rect betweenRect = between.DefinitionRect;
                    return betweenRect.Top >= control.DefinitionRect.Bottom && betweenRect.Bottom <= controlDefinition.DefinitionRect.Top;
                });
            }).OrderByDescending(control =>
            {
                FinishedControlInfo finished = _finishedItemsTail[control];
                return finished.AccumulatedInstanceProgress + finished.InstanceRect.Bottom + (controlDefinition.DefinitionRect.Top - control.DefinitionRect.Bottom) - _accumulated.LastInstanceProgressLine;
            }).ThenByDescending(item => item.InstanceRect.Bottom).FirstOrDefault();
            return tailPredecessor ?? headPredecessor;
        }

        /// <summary>
        /// Finds the finished item at the bottom of the container's definition: no finished item
        /// starts below its definition bottom, and among those the one projecting the lowest
        /// container bottom wins. Outside the head, tail items are preferred; null when nothing
        /// finished.
        /// </summary>
        private ReportItem GetBottomMostControl()
        {
            ReportItem headBottomMost = _finishedItemsHead.Keys.Where(item => !_finishedItemsHead.Keys.Any(postitem =>
            {
                return postitem.DefinitionRect.Top > item.DefinitionRect.Bottom;
            })).OrderByDescending(item =>
            {
                FinishedControlInfo finished = _finishedItemsHead[item];
                return finished.AccumulatedInstanceProgress + finished.InstanceRect.Bottom + (_currentContainer.DefinitionRect.Height - item.DefinitionRect.Bottom) - _accumulated.LastInstanceProgressLine;
            }).FirstOrDefault();
            if (_inHead)
                return headBottomMost;
            ReportItem tailBottomMost = _finishedItemsTail.Keys.Where(item => !_finishedItemsTail.Keys.Any(postitem =>
            {
                return postitem.DefinitionRect.Top > item.DefinitionRect.Bottom;
            })).OrderByDescending(item =>
            {
                FinishedControlInfo finished = _finishedItemsTail[item];
                return finished.AccumulatedInstanceProgress + finished.InstanceRect.Bottom + (_currentContainer.DefinitionRect.Height - item.DefinitionRect.Bottom) - _accumulated.LastInstanceProgressLine;
            }).FirstOrDefault();
            return tailBottomMost ?? headBottomMost;
        }

        /// <summary>
        /// Sums the definition height covered by siblings of item1 in its parent section that lie
        /// between item1 and item2 and did not finish in the tail; overlapping siblings count once.
        /// Returns 0 when the parent is not a section.
        /// </summary>
        private double HiddenHeightTail(Synetors.Reports.ReportItem item1, Synetors.Reports.ReportItem item2)
        {
            Synetors.Reports.Section section = item1.Parent as Synetors.Reports.Section;
            if (section != null)
            {
                IOrderedEnumerable<Synetors.Reports.ReportItem> children = section.Children.OfType<Synetors.Reports.ReportItem>().Where(item =>
                {
                    if (!_finishedItemsTail.Keys.Any(f => f.RelatedReportItem == item))
                    {
                        Rect definitionRect = item1.DefinitionRect;
                        if (definitionRect.Bottom <= item.DefinitionRect.Top)
                        {
                            definitionRect = item.DefinitionRect;
                            return definitionRect.Bottom <= item2.DefinitionRect.Top;
                        }
                    }
                    return false;
                }).OrderBy(item => item.DefinitionRect.Top);
                double top = double.MinValue;
                double bottom = double.MinValue;
                double hiddenHeight = 0.0;
                foreach (Synetors.Reports.ReportItem reportItem in children)
                {
                    // top is clamped to the furthest bottom so far, so only uncovered parts add:
                    // [10,30] then [20,50] adds 20 and 20, total 40; a sibling [12,25] inside
                    // [10,30] adds 0.
                    top = System.Math.Max(bottom, System.Math.Max(top, reportItem.DefinitionRect.Top));
                    bottom = System.Math.Max(bottom, reportItem.DefinitionRect.Bottom);
                    hiddenHeight += bottom - top;
                }
                return hiddenHeight;
            }
            return 0.0;
        }

        /// <summary>
        /// Same sum, excluding siblings that finished in the head; used when the predecessor
        /// finished in the head.
        /// </summary>
        private double HiddenHeightHead(Synetors.Reports.ReportItem item1, Synetors.Reports.ReportItem item2)
        {
            Synetors.Reports.Section section = item1.Parent as Synetors.Reports.Section;
            if (section != null)
            {
                IOrderedEnumerable<Synetors.Reports.ReportItem> children = section.Children.OfType<Synetors.Reports.ReportItem>().Where(item =>
                {
                    if (!_finishedItemsHead.Keys.Any(f => f.RelatedReportItem == item))
                    {
                        Rect definitionRect = item1.DefinitionRect;
                        if (definitionRect.Bottom <= item.DefinitionRect.Top)
                        {
                            definitionRect = item.DefinitionRect;
                            return definitionRect.Bottom <= item2.DefinitionRect.Top;
                        }
                    }
                    return false;
                }).OrderBy(item => item.DefinitionRect.Top);
                double top = double.MinValue;
                double bottom = double.MinValue;
                double hiddenHeight = 0.0;
                foreach (Synetors.Reports.ReportItem reportItem in children)
                {
                    top = System.Math.Max(bottom, System.Math.Max(top, reportItem.DefinitionRect.Top));
                    bottom = System.Math.Max(bottom, reportItem.DefinitionRect.Bottom);
                    hiddenHeight += bottom - top;
                }
                return hiddenHeight;
            }
            return 0.0;
        }
    }
}
