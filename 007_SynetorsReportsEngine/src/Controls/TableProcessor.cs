/*
 * Lays out a table report item into an instance table one step at a time, stopping when the
 * available height runs out and resuming on the next call. ProcessItem builds a fresh
 * Instance.Table, resolves its bindings and derives border and grid-line offsets. It then loops:
 * MoveToNextRowToProcess picks the next row definition, and AddCurrentInstanceRow lays out that
 * row's cells through per-cell processors. The next row comes from a GroupTraversal over a chain
 * of PendingMember levels when the host supplies a data cursor, and from the flat row list
 * otherwise. The instance table's HeightInPx is the running vertical cursor these steps share,
 * while _pendingRowSpans, _isEvenRow and the flat row index carry over between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Controls
{
        using Report = Synetors.Reports;

        /// <summary>
        /// <see cref="IReportItemProcessor"/> implementation that processes a table report item.
        /// </summary>
        internal class TableProcessor : IReportItemProcessor
        {
                /// <summary>
                /// Tolerance in pixels for height comparisons: remaining row space under 0.01
                /// counts as none, and a spanning cell must overshoot the step by more than 0.01
                /// before the step is enlarged.
                /// </summary>
                private const double Epsilon = 0.01;

                #region Object Model (Constructor and Properties)

                private readonly IReportItemProcessorHost _processorHost;
                private readonly Report.Table _tableDefinition;
                /// <summary>
                /// Table width in pixels, read once; used both as the instance width and to place
                /// each row's right edge.
                /// </summary>
                private readonly double _tableDefinitionWidth;

                /// <summary>
                /// Head of the chain of PendingMember levels handed to the group traversal; it only
                /// matters when a data cursor exists.
                /// </summary>
                private readonly IPendingMember<TabularRow> _rootMember;
                private readonly IDataSourceCursor _dataCursor;
                /// <summary>
                /// Null when the host returns no data cursor, which puts MoveToNextRowToProcess
                /// into flat mode.
                /// </summary>
                private readonly GroupTraversal<TabularRow> _groupTraversal;
                /// <summary>
                /// Position of the current row in _rowDefinitionsToProcess and in the instance
                /// RowHeights list. It starts at -1 so the first flat step advances to 0. It
                /// persists between ProcessItem calls, so a split table resumes where it stopped.
                /// </summary>
                private int _currentRowDefinitionIndex = -1;

                /// <summary>
                /// Constructs an instance of the <see cref="TableProcessor"/>.
                /// </summary>
                /// <param name="table">The <see cref="Report.Table"/> to be processed.</param>
                /// <param name="processorHost">The <see cref="IReportItemProcessorHost"/> which owns the <see cref="TableProcessor"/> object.</param>
                public TableProcessor(Report.Table table, IReportItemProcessorHost processorHost)
                {
                        _processorHost = processorHost;
                        _tableDefinition = table;
                        // ReportItemDefinition returns _tableDefinition, so this reads the table's
                        // own width and depends on the assignment just above.
                        _tableDefinitionWidth = ReportItemDefinition.Width.InPixels;

                        // The arrays fix the order of columns and rows, and that order gives the
                        // indices used for ColumnWidths and RowHeights.
                        _columnDefinitionsToProcess = _tableDefinition.ColumnsDefinition.Items.ToArray();
                        _rowDefinitionsToProcess = _tableDefinition.RowsDefinition.Items.ToArray();

                        _rootMember = new PendingMember(_tableDefinition);
                        _dataCursor = _processorHost.GetReportDataSourceCursor(_tableDefinition);
                        if (_dataCursor != null)
                                _groupTraversal = new GroupTraversal<TabularRow>(_dataCursor, _rootMember, true);
                }

                /// <summary>
                /// One level of the row grouping: the rows assigned to a group (or, at the root, to
                /// no group), split into header, detail and footer lists, plus a link to the next
                /// nested level.
                /// </summary>
                private class PendingMember : IPendingMember<TabularRow>
                {
                        private readonly Report.Table _table;
                        /// <summary>
                        /// Set by MarkChildAsVisited and cleared by Refill; while it is set, Child
                        /// reads as null.
                        /// </summary>
                        private bool _childVisited;
                        private IPendingMember<TabularRow> _child;

                        internal PendingMember(Report.Table table)
                        {
                                Headers = new List<TabularRow>();
                                Details = new List<TabularRow>();
                                Footers = new List<TabularRow>();
                                Group = null;

                                _table = table;
                                // Runs before Child is assigned, so this Refill does not recurse;
                                // each child level fills itself in its own constructor.
                                Refill();

                                // Only the first group becomes the child, because the loop breaks
                                // after one pass, so the levels form a single chain rather than a
                                // tree; with no groups Child stays null.
                                foreach (Group group in table.RowsDefinition.Groups)
                                {
                                        Child = new PendingMember(table, group);
                                        break;
                                }
                        }

                        private PendingMember(Report.Table table, Group group)
                        {
                                Headers = new List<TabularRow>();
                                Details = new List<TabularRow>();
                                Footers = new List<TabularRow>();
                                Group = group;

                                _table = table;
                                Refill();

                                // Likewise only the first subgroup is followed; a group without
                                // children ends the chain.
                                foreach (var subGroup in group.Children)
                                {
                                        Child = new PendingMember(_table, subGroup);
                                        break;
                                }
                        }

                        /// <summary>
                        /// True when nothing is left at this level: all three lists are empty and
                        /// Child is null, which includes a child already marked visited.
                        /// </summary>
                        public bool AreMembersEmpty { get { return Headers.Count == 0 && Details.Count == 0 && Footers.Count == 0 && Child == null; } }
                        public Group Group { get; private set; }
                        public IList<TabularRow> Headers { get; private set; }
                        public IList<TabularRow> Details { get; private set; }
                        public IList<TabularRow> Footers { get; private set; }
                        public IPendingMember<TabularRow> Child { get { return _childVisited ? null : _child; } private set { _child = value; } }

                        public void Refill()
                        {
                                // Grouped levels take rows whose GroupName equals the group's name
                                // ignoring case; the root takes rows with a null or empty
                                // GroupName. A row with a null GroupName never matches a named
                                // group.
                                IEnumerable<TabularRow> members = (Group != null)
                                ? _table.RowsDefinition.Items.Where(row => Group.Name.Equals(row.GroupName, StringComparison.OrdinalIgnoreCase))
                                : _table.RowsDefinition.Items.Where(row => string.IsNullOrEmpty(row.GroupName));

                                // HeaderRow and GroupHeaderRow go to Headers, FooterRow and
                                // GroupFooterRow to Footers, and anything else is a detail row;
                                // each list keeps definition order.
                                foreach (var member in members)
                                {
                                        if (member is HeaderRow || member is GroupHeaderRow)
                                                Headers.Add(member);
                                        else if (member is FooterRow || member is GroupFooterRow)
                                                Footers.Add(member);
                                        else
                                                Details.Add(member);
                                }

                                // Refilling makes the child visible again and refills it too, so a
                                // Refill at one level resets every level below it.
                                _childVisited = false;
                                if (Child != null)
                                        Child.Refill();
                        }

                        /// <summary>
                        /// Hides the child until the next Refill; until then Child and
                        /// AreMembersEmpty behave as if this level had no child.
                        /// </summary>
                        public void MarkChildAsVisited()
                        {
                                _childVisited = true;
                        }
                }

                #endregion

                #region Process Current Step

                /// <summary>
                /// Border and grid-line thicknesses in pixels, recomputed at the start of each
                /// step; a NaN measure counts as 0.
                /// </summary>
                private double _tableBorderLeft;
                private double _tableBorderRight;
                private double _tableBorderTop;
                private double _tableBorderBottom;
                private double _gridLinesThickness;
                /// <summary>
                /// Every cell edge is inset by this amount, and the outer columns, outer rows and
                /// the table height each account for one such half.
                /// </summary>
                private double _halfGridLinesThickness;

                /// <summary>
                /// Alternation flag for odd/even styling. It starts false and flips after every row
                /// step, so the first processed row gets the odd style and the second the even one.
                /// It is not reset between calls, so the alternation continues across a split.
                /// </summary>
                private bool _isEvenRow;

                public IReportItemProcessorHost ProcessorHost { get { return _processorHost; } }
                public ReportItem ReportItemDefinition { get { return _tableDefinition; } }

                /// <summary>
                /// Written at the end of each step; the previous value tells
                /// FinalizeCurrentProcessingStep whether this step continues an earlier split.
                /// </summary>
                private ProcessingStatus _processingStatus;
                public ProcessingStatus ProcessingStatus { get { return _processingStatus; } }

                /// <summary>
                /// Space granted for the current step. Its Height is the bottom limit for rows, and
                /// AddCurrentInstanceRow can enlarge it when a spanning cell overflows.
                /// </summary>
                private Rectangle _currentStepBoundaries;
                private Instance.Table _currentInstanceTable;
                /// <summary>
                /// Set true before each row attempt and false only when the row source runs out.
                /// Stopping for lack of space therefore leaves it true and marks the table as
                /// split.
                /// </summary>
                private bool _moreRowsToBeProcessed;
                /// <summary>
                /// Number of following rows still covered by a row-spanning cell; while above zero,
                /// rows keep being added even when no height is left.
                /// </summary>
                private int _pendingRowSpans;

                private readonly Report.TabularColumn[] _columnDefinitionsToProcess;
                private readonly Report.TabularRow[] _rowDefinitionsToProcess;

                public void Cancel()
                { }

                /// <summary>
                /// Fills one step, adding rows until space or rows run out; the returned instance
                /// is new for every call. InternalEngineException passes through unchanged, and any
                /// other exception is wrapped in InternalProcessorException with the message of a
                /// ReportItemProcessorEngineError for this table.
                /// </summary>
                public Instance.ReportItem ProcessItem(Rectangle boundaries)
                {
                        try
                        {
                                InitializeCurrentProcessingStep(boundaries);
                                while (MoveToNextRowToProcess())
                                {
                                        AddCurrentInstanceRow();
                                        // Flips even when AddCurrentInstanceRow added nothing
                                        // because no row definition was picked.
                                        _isEvenRow = !_isEvenRow;
                                }
                                FinalizeCurrentProcessingStep();
                                return _currentInstanceTable;
                        }
                        catch (InternalEngineException)
                        {
                                throw;
                        }
                        catch (Exception ex)
                        {
                                ReportItemProcessorEngineError error = new ReportItemProcessorEngineError(ReportItemDefinition);
                                throw new InternalProcessorException(error.Message, ex);
                        }
                }

                /// <summary>
                /// Creates the instance table for this step and derives the pixel sizes the row and
                /// cell layout depend on. Because the instance is new each time, Records and the
                /// height cursor start from scratch on every step.
                /// </summary>
                private void InitializeCurrentProcessingStep(Rectangle boundaries)
                {
                        DataContract.NotNull(boundaries, "boundaries");
                        _currentStepBoundaries = boundaries;

                        _currentInstanceTable = new Instance.Table(_tableDefinition)
                                                {
                                                        PositionXInPx = boundaries.Left,
                                                        PositionYInPx = boundaries.Top,
                                                        WidthInPx = _tableDefinitionWidth,
                                                        ColumnsCount = _columnDefinitionsToProcess.Length,
                                                };
                        // The thickness values below are read from the instance after this call,
                        // so whatever the host sets on it here is what the layout uses.
                        ProcessorHost.ResolveBindings(_currentInstanceTable);

                        _gridLinesThickness = (double.IsNaN(_currentInstanceTable.GridLinesThickness.Value))
                        ? 0d
                        : _currentInstanceTable.GridLinesThickness.InPixels;

                        _halfGridLinesThickness = _gridLinesThickness / 2;

                        _tableBorderLeft = (double.IsNaN(_currentInstanceTable.BorderThickness.Left.Value))
                        ? 0d
                        : _currentInstanceTable.BorderThickness.Left.InPixels;

                        _tableBorderRight = (double.IsNaN(_currentInstanceTable.BorderThickness.Right.Value))
                        ? 0d
                        : _currentInstanceTable.BorderThickness.Right.InPixels;

                        _tableBorderTop = (double.IsNaN(_currentInstanceTable.BorderThickness.Top.Value))
                        ? 0d
                        : _currentInstanceTable.BorderThickness.Top.InPixels;

                        _tableBorderBottom = (double.IsNaN(_currentInstanceTable.BorderThickness.Bottom.Value))
                        ? 0d
                        : _currentInstanceTable.BorderThickness.Bottom.InPixels;

                        // Each column width is stored minus half a grid line when the column is
                        // the first or the last. Example: 2 px grid lines and three 100 px columns
                        // give 99, 100, 99. A single column is both first and last but loses only
                        // one half, since the test is a single OR.
                        foreach (var columnDef in _columnDefinitionsToProcess)
                                _currentInstanceTable.ColumnWidths.Add(columnDef.Width.InPixels

                                                                     // the last column and the first column include additional half of grid line thickness
                                                                     - ((columnDef.ColumnNumber == 0 || columnDef.ColumnNumber == _columnDefinitionsToProcess.Length - 1)
                                                                        ? _halfGridLinesThickness
                                                                        : 0d));

                        // Row heights follow the same rule by RowNumber and are listed in
                        // definition order, so they can be indexed by _currentRowDefinitionIndex
                        // and by a cell's row.
                        foreach (var rowDef in _rowDefinitionsToProcess)
                                _currentInstanceTable.RowHeights.Add(rowDef.Height.InPixels

                                                                   // the last row and the first row include additional half of grid line thickness
                                                                   - ((rowDef.RowNumber == 0 || rowDef.RowNumber == _rowDefinitionsToProcess.Length - 1)
                                                                        ? _halfGridLinesThickness
                                                                        : 0d));

                        // HeightInPx is the vertical cursor: it begins below the top border and
                        // half a grid line, each added row advances it by its height, and
                        // GetNextRowBoundaries uses it as the next row's top.
                        _currentInstanceTable.HeightInPx = _tableBorderTop + _halfGridLinesThickness;
                }

                /// <summary>
                /// Closes the step: adds the bottom edge, sets the status and split flags, and
                /// releases the data source once every row is done.
                /// </summary>
                private void FinalizeCurrentProcessingStep()
                {
                        var oldProcessingStatus = _processingStatus;
                        _currentInstanceTable.HeightInPx += _tableBorderBottom + _halfGridLinesThickness;

                        // set processing status
                        _processingStatus = _moreRowsToBeProcessed
                                ? ProcessingStatus.BeingProcessed
                                : ProcessingStatus.Processed;

                        _currentInstanceTable.SplittedItem = _processingStatus == ProcessingStatus.BeingProcessed;
                        // SplittedItem marks a table that continues on a later step, and
                        // Continuation marks one that began on an earlier step; a middle piece of
                        // a long table has both set.
                        _currentInstanceTable.Continuation = oldProcessingStatus == ProcessingStatus.BeingProcessed;

                        // A step that placed no rows reports zero columns.
                        if (!_currentInstanceTable.Records.Any())
                                _currentInstanceTable.ColumnsCount = 0;

                        // Only a fully processed table hands its data source back to the host, so
                        // a split table still has it for the next call.
                        if (_processingStatus == ProcessingStatus.Processed)
                                _processorHost.RemoveDataSource(_tableDefinition);
                }

                #endregion

                #region MoveToNextRowToProcess

                private Report.TabularRow _currentRowDefinition;
                private Rectangle _currentRowBoundaries;

                /// <summary>
                /// Decides whether another row should be placed and, if so, which definition it is;
                /// returning false ends the step.
                /// </summary>
                private bool MoveToNextRowToProcess()
                {
                        // A table whose instance is not Visible gets no rows; the loop ends at
                        // once.
                        if (!_currentInstanceTable.Visible)
                                return false;

                        _currentRowDefinition = null;
                        _moreRowsToBeProcessed = true;
                        _currentRowBoundaries = GetNextRowBoundaries();

                        // Once at least one row is placed, the step ends when less than Epsilon of
                        // height remains and no spanning cell still needs rows. Because of the
                        // Records check, the first row of a step is always attempted, whatever
                        // space is left.
                        if (_currentInstanceTable.Records.Any()
                        && _currentRowBoundaries.Height < Epsilon
                        && _pendingRowSpans == 0)
                        {
                                return false;
                        }

                        // if DataSource is specified, table is grouped
                        if (_groupTraversal != null)
                        {
                                // In grouped mode the traversal decides the order. The chosen row
                                // is looked up in the definition array to get its index into
                                // RowHeights.
                                if (_groupTraversal.DoNextTraverseStep())
                                {
                                        _currentRowDefinition = _groupTraversal.CurrentRowMember;
                                        _currentRowDefinitionIndex = Array.IndexOf(_rowDefinitionsToProcess, _currentRowDefinition);
                                        return true;
                                }

                                // Running out of rows clears _moreRowsToBeProcessed, which makes
                                // the step's status Processed.
                                return _moreRowsToBeProcessed = false;
                        }

                        // fallback "flat" mode scenario
                        if (0 <= _currentRowDefinitionIndex + 1 && _currentRowDefinitionIndex + 1 < _rowDefinitionsToProcess.Length)
                        {
                                _currentRowDefinition = _rowDefinitionsToProcess[++_currentRowDefinitionIndex];
                                return true;
                        }
                        return _moreRowsToBeProcessed = false;
                }

                #endregion

                #region AddCurrentInstanceRow

                private Report.ReportItem[] _currentRowCellsDefinitions;
                private Instance.TableRecord _currentRowInstance;
                private Instance.TableRecordField _currentFieldInstance;
                private Rectangle _currentFieldBoundaries;
                private IReportItemProcessor _currentCellProcessor;
                private Instance.ReportItem _currentCellInstance;

                /// <summary>
                /// Processes the Table row (a cell per column) and adds it to the instance.
                /// </summary>
                private void AddCurrentInstanceRow()
                {
                        // Nothing is added when no row definition was chosen.
                        if (_currentRowDefinition == null)
                                return;

                        // Cells are picked where the row value read by Report.Cell.GetRow equals
                        // the row's RowNumber, and they are sorted by column.
                        _currentRowCellsDefinitions = _tableDefinition.Cells
                                .Where(cell => Report.Cell.GetRow(cell) == _currentRowDefinition.RowNumber)
                                .OrderBy(Report.Cell.GetColumn)
                                .ToArray();

                        // The record sits at the row boundaries and takes the precomputed height
                        // of its row. Row is its position among this step's records, so numbering
                        // restarts on each step.
                        _currentRowInstance = new Instance.TableRecord(_currentRowDefinition)
                                              {
                                                      PositionXInPx = _currentRowBoundaries.Left,
                                                      PositionYInPx = _currentRowBoundaries.Top,
                                                      WidthInPx = _currentRowBoundaries.Width,
                                                      HeightInPx = _currentInstanceTable.RowHeights[_currentRowDefinitionIndex],
                                                      IsTableHeader = _currentRowDefinition.Type == Report.RowType.Header,
                                                      ColumnsCount = _currentInstanceTable.ColumnsCount,
                                                      Row = _currentInstanceTable.Records.Count
                                              };

                        // Tallest field so far, starting from the row's own height; a cell
                        // spanning several rows makes it larger.
                        double maxHeight = _currentRowInstance.HeightInPx;
                        int maxRowSpan = 1;

                        bool requiresPostProcessing = false;
                        foreach (var cellDefinition in _currentRowCellsDefinitions)
                        {
                                int cellRowSpan = Report.Cell.GetRowSpan(cellDefinition);
                                int cellColumn = Report.Cell.GetColumn(cellDefinition);
                                int cellColumnSpan = Report.Cell.GetColumnSpan(cellDefinition);

                                // The cell's own width and height are overwritten with NaN,
                                // keeping their units, on the definition object itself before it
                                // is handed to its processor.
                                cellDefinition.Width = new Measure(double.NaN, cellDefinition.Width.Unit);
                                cellDefinition.Height = new Measure(double.NaN, cellDefinition.Height.Unit);

                                _currentFieldBoundaries = GetFieldBoundaries(cellDefinition);

                                _currentCellProcessor = _processorHost.GetReportItemProcessorFor(cellDefinition, true);
                                // The cell is processed into a rectangle whose Right and Bottom
                                // are the field's width and height; Left and Top are not set.
                                _currentCellInstance = _currentCellProcessor.ProcessItem(
                                new Rectangle
                                {
                                        Right = _currentFieldBoundaries.Width,
                                        Bottom = _currentFieldBoundaries.Height,
                                });
                                // The cell's height is then forced to the field height, whatever
                                // the cell processor returned.
                                _currentCellInstance.HeightInPx = _currentFieldBoundaries.Height;

                                // Alternating styles skip rows whose Type is Header or Footer.
                                if (_currentRowDefinition.Type != Report.RowType.Header
                                && _currentRowDefinition.Type != Report.RowType.Footer)
                                {
                                        OddEvenStyle(_currentCellInstance);
                                }

                                // The flag is cumulative across the row: once one cell needs
                                // post-processing, that field and every later field in the row are
                                // marked. Example: cells returning false, true, false give fields
                                // false, true, true.
                                requiresPostProcessing |= _currentCellInstance.RequiresPostProcessing;

                                // A hidden cell is replaced by an empty growable label of the same
                                // size, so the field still fills its grid position.
                                _currentFieldInstance = new Instance.TableRecordField
                                                        {
                                                                PositionXInPx = _currentFieldBoundaries.Left,
                                                                PositionYInPx = _currentFieldBoundaries.Top,
                                                                WidthInPx = _currentFieldBoundaries.Width,
                                                                HeightInPx = _currentFieldBoundaries.Height,
                                                                Row = _currentRowInstance.Row,
                                                                RowSpan = cellRowSpan,
                                                                Column = cellColumn,
                                                                ColumnSpan = cellColumnSpan,
                                                                Item = _currentCellInstance.Visible
                                                                        ? _currentCellInstance
                                                                        : new Instance.Label(new Report.Label { CanGrow = true })
                                                                          {
                                                                                  Text = string.Empty,
                                                                                  WidthInPx = _currentCellInstance.WidthInPx,
                                                                                  HeightInPx = _currentCellInstance.HeightInPx,
                                                                          },
                                                                RequiresPostProcessing = requiresPostProcessing,
                                                        };
                                _currentRowInstance.Fields.Add(_currentFieldInstance);

                                maxHeight = Math.Max(maxHeight, _currentFieldInstance.HeightInPx);
                                maxRowSpan = Math.Max(maxRowSpan, _currentFieldInstance.RowSpan);
                        }

                        // Tracks how many following rows are still covered by a spanning cell:
                        // each row uses one up, and a new span can raise the count. Example: a
                        // RowSpan of 3 sets it to 2, and the next two single-span rows take it to
                        // 1, then 0.
                        _pendingRowSpans = Math.Max(_pendingRowSpans - 1, maxRowSpan - 1);
                        _currentRowInstance.RequiresPostProcessing = requiresPostProcessing;
                        if (requiresPostProcessing)
                                _currentInstanceTable.RequiresPostProcessing = true;

                        // The cursor advances by the row's own height, not maxHeight; the lower
                        // parts of a spanning cell are covered by the following rows' heights.
                        _currentInstanceTable.Records.Add(_currentRowInstance);
                        _currentInstanceTable.HeightInPx += _currentRowInstance.HeightInPx;

                        // When a spanning cell would reach past the step's bottom by more than
                        // Epsilon, the step height grows by the overshoot so the spanned rows can
                        // still be placed. Example: row top 500, maxHeight 120 and step height 580
                        // grow the step by 40.
                        if (maxRowSpan > 1
                        && _currentRowInstance.PositionYInPx + maxHeight - Epsilon > _currentStepBoundaries.Height)
                        {
                                _currentStepBoundaries.ResizeBy(0d, _currentRowInstance.PositionYInPx + maxHeight - _currentStepBoundaries.Height);
                        }
                }
                #endregion

                #region Odd Even Style

                /// <summary>
                /// Only labels get odd/even foreground and background, and only images get an
                /// odd/even background; other item types are left as they are.
                /// </summary>
                private void OddEvenStyle(Instance.ReportItem instance)
                {
                        Instance.Label label = instance as Instance.Label;
                        if (label != null)
                        {
                                OddEvenStyleLabelForeground(label);
                                OddEvenStyleLabelBackground(label);
                        }

                        Instance.Image image = instance as Instance.Image;
                        if (image != null)
                        {
                                OddEvenStyleImageBackground(image);
                        }
                }

                /// <summary>
                /// The table's row background applies only when the label's own Background is still
                /// at its default and no binding targets Background, with names compared
                /// upper-cased invariantly. The even or odd table style is then used if that style
                /// is not at its default.
                /// </summary>
                private void OddEvenStyleLabelBackground(Instance.Label label)
                {

                        if (Report.Label.BackgroundProperty.HasDefaultValue(label.RelatedLabel))
                        {
                                bool bindingExists = label.Bindings.Any(b => b.Target.ToUpperInvariant() == Report.Label.BackgroundProperty.Name.ToUpperInvariant());
                                if (!bindingExists)
                                {
                                        if (!Report.Table.EvenRowBackgroundStyleProperty.HasDefaultValue(_tableDefinition) && _isEvenRow)
                                                label.Background = _tableDefinition.EvenRowBackgroundStyle;

                                        if (!Report.Table.OddRowBackgroundStyleProperty.HasDefaultValue(_tableDefinition) && !_isEvenRow)
                                                label.Background = _tableDefinition.OddRowBackgroundStyle;
                                }
                        }
                }

                /// <summary>
                /// Same rule as the background, applied to the foreground with the table's even and
                /// odd foreground styles.
                /// </summary>
                private void OddEvenStyleLabelForeground(Instance.Label label)
                {                        if (Report.Label.ForegroundProperty.HasDefaultValue(label.RelatedLabel))
                        {
                                bool bindingExists = label.Bindings.Any(b => b.Target.ToUpperInvariant() == Report.Label.ForegroundProperty.Name.ToUpperInvariant());
                                if (!bindingExists)
                                {
                                        if (!Report.Table.EvenRowForegroundStyleProperty.HasDefaultValue(_tableDefinition) && _isEvenRow)
                                                label.Foreground = _tableDefinition.EvenRowForegroundStyle;

                                        if (!Report.Table.OddRowForegroundStyleProperty.HasDefaultValue(_tableDefinition) && !_isEvenRow)
                                                label.Foreground = _tableDefinition.OddRowForegroundStyle;
                                }
                        }


                }

                /// <summary>
                /// Images follow the label background rule, checked against the image definition's
                /// Background property.
                /// </summary>
                private void OddEvenStyleImageBackground(Instance.Image image)
                {
                        if (Report.Image.BackgroundProperty.HasDefaultValue(image.RelatedImage))
                        {
                                bool bindingExists = image.Bindings.Any(b => b.Target.ToUpperInvariant() == Report.Image.BackgroundProperty.Name.ToUpperInvariant());
                                if (!bindingExists)
                                {
                                        if (!Report.Table.EvenRowBackgroundStyleProperty.HasDefaultValue(_tableDefinition) && _isEvenRow)
                                                image.Background = _tableDefinition.EvenRowBackgroundStyle;

                                        if (!Report.Table.OddRowBackgroundStyleProperty.HasDefaultValue(_tableDefinition) && !_isEvenRow)
                                                image.Background = _tableDefinition.OddRowBackgroundStyle;
                                }
                        }
                }

                #endregion

                #region Helper Methods (rows and fields boundaries)

                /// <summary>
                /// Gets boundaries of the table row that should be created in the report instance (will be used to invoke <see cref="AddCurrentInstanceRow"/>
                /// method).
                /// </summary>
                /// <remarks>
                /// Rows to be processed are determined by <see cref="_currentInstanceTable"/><c>.HeightInPx</c> -
                /// whilst processing Table instance for each row we increase its Height property
                /// by the row height.
                /// </remarks>
                /// <returns>Boundaries of the new row.</returns>
                private Rectangle GetNextRowBoundaries()
                {
                        // The row spans the table width inside the left and right borders and half
                        // grid lines, and reaches from the running height down to the step's
                        // bottom, so its height is the space still free.
                        var rowBoundaries = new Rectangle
                                            {
                                                    Left = _tableBorderLeft + _halfGridLinesThickness,
                                                    Right = _tableDefinitionWidth - _tableBorderRight - _halfGridLinesThickness,
                                                    Top = _currentInstanceTable.HeightInPx,
                                                    Bottom = _currentStepBoundaries.Height,
                                            };
                        return rowBoundaries;
                }

                /// <summary>
                /// Gets boundaries of the Table's field and field contents using cell object from the model.
                /// </summary>
                /// <param name="cellDefinition">The cell object from the model to get boundaries for.</param>
                /// <returns>Boundaries of the cell.</returns>
                private Rectangle GetFieldBoundaries(Report.ReportItem cellDefinition)
                {
                        int cellRow = Report.Cell.GetRow(cellDefinition);
                        int cellRowSpan = Report.Cell.GetRowSpan(cellDefinition);
                        int cellColumn = Report.Cell.GetColumn(cellDefinition);
                        int cellColumnSpan = Report.Cell.GetColumnSpan(cellDefinition);

                        // Horizontal position is the sum of the column widths before the cell's
                        // column. Width is the sum over the spanned columns, and height is the sum
                        // over the spanned rows, with the cell's row number used as an index into
                        // RowHeights.
                        double startX = _currentInstanceTable.ColumnWidths.Where((c, i) => i < cellColumn).Sum();
                        double columnsWidth = _currentInstanceTable.ColumnWidths.Where((c, i) => (cellColumn <= i && i < cellColumn + cellColumnSpan)).Sum();
                        double rowsHeight = _currentInstanceTable.RowHeights.Where((r, i) => (cellRow <= i && i < cellRow + cellRowSpan)).Sum();

                        // Each edge is moved in by half a grid line, and Top does not depend on
                        // the row's position. Example: 2 px grid lines, widths 99, 100, 99, and a
                        // cell in column 1 spanning 2 give Left 100 and Right 297.
                        var cellBoundaries = new Rectangle
                                             {
                                                     Left = startX + _halfGridLinesThickness,
                                                     Top = _halfGridLinesThickness,
                                                     Right = startX + columnsWidth - _halfGridLinesThickness,
                                                     Bottom = rowsHeight - _halfGridLinesThickness,
                                             };
                        return cellBoundaries;
                }

                #endregion
        }
}
