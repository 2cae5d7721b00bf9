using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Synetors.Models.Data;
using DataObject = Synetors.Models.Data.DataObject;
namespace Synetors.Reports
{
    /// <summary>
    /// Extension methods for <see cref="Table"/> class.
    /// </summary>
    /// <seealso cref="Table"/>
    internal static class TableExtensions
    {
        #region Fields

        private const string DetailGroupName = "Detail_Collection";

        private static readonly string[] _enabledCellPropertiesToCopy = new[]
        {
            Label.BackgroundProperty.Name,
            Label.BorderColorProperty.Name,
            Label.BorderThicknessProperty.Name,
            Label.CanGrowProperty.Name,
            Label.FontFamilyProperty.Name,
            Label.FontSizeProperty.Name,
            Label.FontStyleProperty.Name,
            Label.FontWeightProperty.Name,
            Label.ForegroundProperty.Name,
            Label.HorizontalTextAlignmentProperty.Name,
            Label.KeepTogetherProperty.Name,
            Label.PaddingProperty.Name,
            Label.TextDecorationProperty.Name,
            Label.VerticalTextAlignmentProperty.Name,

            Image.BackgroundProperty.Name,
            Image.BorderColorProperty.Name,
            Image.BorderThicknessProperty.Name,
            Image.KeepTogetherProperty.Name,
            Image.PaddingProperty.Name,
            Image.SizingProperty.Name,

            HorizontalLine.LineColorProperty.Name,
            HorizontalLine.LineStyleProperty.Name,
            HorizontalLine.LineThicknessProperty.Name,
        };

        #endregion Fields

        #region Methods

        /// <summary>
        /// Adds a new column.
        /// </summary>
        /// <param name="table">Table to add new column.</param>
        /// <param name="columnNumber">New column index.</param>
        /// <param name="width">New column width.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Tablix will never be null as is an extension method.")]
        public static void AddColumn(this Table table, int columnNumber, Measure width)
        {
            // The matrix below is built from the table before the insert, so the cells must
            // already be laid out in their current positions.
            RefreshTableCells(table);

            // For avoid infinite loops, I will create an auxiliar representation of the
            // table for look into it.
            var auxiliarTableRepresentation = TableExtensions.GetAuxiliarMatrixTable(table);

            // Auxiliar vars to avoid to refresh multiple times the same cell
            IList<ReportItem> refreshedItems = new List<ReportItem>();

            // I create and insert the new column with the necesary size..
            var newDetailColumn = new DetailColumn { Width = width };
            // The column definition goes in first, so the cell shift and span changes below match
            // the new column count.
            table.ColumnsDefinition.Items.Insert(columnNumber, newDetailColumn);

            // I modify the cell position of the cells with column number greater that the new desired
            // column number.
            var cells = from cell in table.Cells where cell.GetColumn() >= columnNumber select cell;
            // Cells at or past the insert index move one column to the right. This is done before
            // the per-row pass, so new labels placed at columnNumber do not clash with shifted
            // cells.
            foreach (var cell in cells)
            {
                cell.SetColumn(cell.GetColumn() + 1);
            }

            // Look at each row, if add a cell is necesary or increase the size of a cell is indifferent.
            for (int i = 0; i < table.RowsDefinition.Items.Count; i++)
            {
                // If the grid isn't full of cells will be necesary add a cell.
                if (auxiliarTableRepresentation.GetUpperBound(1) < columnNumber)
                {
                    table.Cells.Add(CreateLabel(string.Empty, i, columnNumber));
                    continue;
                }

                // If the cell is in the same verical position that this verification is a new column..
                if (auxiliarTableRepresentation[i, columnNumber].Second == columnNumber)
                {
                    table.Cells.Add(CreateLabel(string.Empty, i, columnNumber));
                    continue;
                }

                // If we arrive here is a cell that comes frpm others columns.
                var realCellIndex = auxiliarTableRepresentation[i, columnNumber];
                ReportItem firstCell = table.Cells.FirstOrDefault(cell => cell.GetColumn() == realCellIndex.Second &&
                                                                          cell.GetRow() == realCellIndex.First);

                // Is possible that we have this row so we need to verify that the cell is not
                // into the auxiliar list.
                if (refreshedItems.Contains(firstCell))
                {
                    continue;
                }

                firstCell.SetColumnSpan(firstCell.GetColumnSpan() + 1);
                // Add the the list of cell refreshed.
                refreshedItems.Add(firstCell);
            }

            // Resize the width if it is necesary (if the table has space don't is necesary)
            var widthToExpand = GetWidthToIncrement(table);
            // A negative result means the columns are now wider than the table's inner width, so
            // the table grows by the shortfall. Example: inner width 300 px with columns totalling
            // 340 px gives -40, so the table grows by 40 px. Spare room is left as it is.
            if (widthToExpand < 0)
            {
                table.Width = table.Width.IncreaseBy(Math.Abs(widthToExpand)).ConvertTo(table.Width.Unit);
            }

            RefreshTableCells(table);
        }

        /// <summary>
        /// Adds a new row.
        /// </summary>
        /// <param name="table">Table to add new row.</param>
        /// <param name="type">Type of the new row.</param>
        /// <param name="rowNumber">New row index.</param>
        /// <param name="height">New row height.</param>
        /// <exception cref="ArgumentException">
        ///    Type is GroupHeader or GroupFooter.
        /// </exception>
        /// <remarks>
        ///    Can not add new group row header or footer with this overload, should use
        ///    <see cref="AddGroupWithHeaderRow(Table,string,Measure,IEnumerable{GroupExpression},IEnumerable{SortExpression},IEnumerable{Filter})"/> or
        ///    <see cref="AddGroupFooterRow(Table,string,Measure)"/>.
        /// </remarks>
        /// <seealso cref="AddGroupWithHeaderRow(Table,string,Measure,IEnumerable{GroupExpression},IEnumerable{SortExpression},IEnumerable{Filter})"/>
        /// <seealso cref="AddGroupFooterRow(Table,string,Measure)"/>
        public static void AddRow(this Table table, RowType type, int rowNumber, Measure height)
        {
            // Group rows need a group name and a position worked out from it, so they go through
            // the group-specific methods.
            if (type == RowType.GroupFooter || type == RowType.GroupHeader)
            {
                throw new ArgumentException(SR.InvalidRowTypeErrorMsg, "type");
            }

            AddRow(table, type, rowNumber, height, string.Empty);
        }

        /// <summary>
        /// Adds a new row.
        /// </summary>
        /// <param name="table">Table to add new row.</param>
        /// <param name="type">Type of the new row.</param>
        /// <param name="rowNumber">New row index.</param>
        /// <param name="height">New row height.</param>
        /// <param name="groupName">Name of the group of the <see cref="TabularRow"/>.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static void AddRow(this Table table, RowType type, int rowNumber, Measure height, string groupName)
        {
            RefreshTableCells(table);

            // For avoid infinite loops, I will create an auxiliar representation of the
            // table for look into it.
            var auxiliarTableRepresentation = TableExtensions.GetAuxiliarMatrixTable(table);

            // Auxiliar vars to avoid to refresh multiple times the same cell
            IList<ReportItem> refreshedItems = new List<ReportItem>();

            // I create and insert the new row with the necesary size..
            var newDetailRow = TableExtensions.CreateRow(table, type, height, groupName);
            // Mirrors AddColumn with rows and columns swapped: the row definition is inserted
            // first, then later cells shift down and spanning cells grow.
            table.RowsDefinition.Items.Insert(rowNumber, newDetailRow);

            // I modify the cell position of the cells with row number greater that the new desired
            // row number.
            var cells = from cell in table.Cells where cell.GetRow() >= rowNumber select cell;
            foreach (var cell in cells)
            {
                cell.SetRow(cell.GetRow() + 1);
            }

            // Look at each column, if add a cell is necesary or increase the size of a cell is indifferent.
            for (int i = 0; i < table.ColumnsDefinition.Items.Count; i++)
            {
                // If the grid isn't full of cells will be necesary add a cell.
                if (auxiliarTableRepresentation.GetUpperBound(0) < rowNumber)
                {
                    table.Cells.Add(CreateLabel(string.Empty, rowNumber, i));
                    continue;
                }

                // If the cell is in the same horizontal position that this verification is a new row..
                if (auxiliarTableRepresentation[rowNumber, i].First == rowNumber)
                {
                    table.Cells.Add(CreateLabel(string.Empty, rowNumber, i));
                    continue;
                }

                // If we arrive here is a cell that comes from others rows.
                var realCellIndex = auxiliarTableRepresentation[rowNumber, i];
                ReportItem firstCell = table.Cells.FirstOrDefault(cell => cell.GetColumn() == realCellIndex.Second &&
                                                                          cell.GetRow() == realCellIndex.First);

                // Is possible that we have this row so we need to verify that the cell is not
                // into the auxiliar list.
                if (refreshedItems.Contains(firstCell))
                {
                    continue;
                }

                firstCell.SetRowSpan(firstCell.GetRowSpan() + 1);

                // Add the the list of cell refreshed.
                refreshedItems.Add(firstCell);
            }

            // Resize the height if it is necesary (if the table has space don't is necesary)
            var heightToExpand = GetHeightToIncrement(table);
            // This grows the table only when the rows now need more than its inner height.
            if (heightToExpand < 0)
            {
                table.Height = table.Height.IncreaseBy(Math.Abs(heightToExpand)).ConvertTo(table.Height.Unit);
            }
            
            RefreshTableCells(table);
        }

        /// <summary>
        /// Adds a row and its group to the specified table.
        /// </summary>
        /// <param name="table">Table to add the group header row.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="height">New row height.</param>
        /// <param name="groupByExpressions">Expression to group by.</param>
        /// <param name="sortExpressions">Expression to sort by.</param>
        /// <param name="filterExpressions">Expressions to filter by.</param>
        /// <returns>Position of the new group header row.</returns>
        public static int AddGroupWithHeaderRow(this Table table, string groupName, Measure height, IEnumerable<GroupExpression> groupByExpressions, IEnumerable<SortExpression> sortExpressions, IEnumerable<Filter> filterExpressions)
        {
            // The group is created first, so the header position can be worked out against the
            // group tree and the new row can use the group's name.
            CreateGroup(table, groupName, groupByExpressions, sortExpressions, filterExpressions);

            int rowNumber = table.GetGroupHeaderPosition(groupName);
            // Passing the group name goes to the overload that bypasses the check on GroupHeader,
            // which the public overload rejects.
            AddRow(table, RowType.GroupHeader, rowNumber, height, groupName);

            return rowNumber;
        }

        /// <summary>
        /// Adds a row to the specified table.
        /// </summary>
        /// <param name="table">Table to add the rows.</param>
        /// <param name="groupName">Name of the group to apply the group footer row.</param>
        /// <param name="height">New row height.</param>
        /// <returns>Position of the new group footer row.</returns>
        /// <exception cref="InvalidOperationException">
        ///     Associated group does not exist.
        /// </exception>
        public static int AddGroupFooterRow(this Table table, string groupName, Measure height)
        {
            // The group must exist before its footer row is added.
            if (null == GetGroup(table, groupName))
            {
                throw new InvalidOperationException("Group should be previously created");
            }

            var rowNumber = table.GetGroupFooterPosition(groupName);

            AddRow(table, RowType.GroupFooter, rowNumber, height, groupName);

            return rowNumber;
        }

        /// <summary>
        /// Deletes a column.
        /// </summary>
        /// <param name="table">Table to delete the column.</param>
        /// <param name="columnNumber">Column index.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static void DeleteColumn(this Table table, int columnNumber)
        {
            RefreshTableCells(table);

            // For avoid infinite loops, I will create an auxiliar representation of the
            // table for look into it.
            var auxiliarTableRepresentation = TableExtensions.GetAuxiliarMatrixTable(table);

            // Auxiliar vars to avoid to refresh multiple times the same cell
            IList<ReportItem> refreshedItems = new List<ReportItem>();

            // Save the value of the width to reduce the report width.
            var columnToRemove = table.ColumnsDefinition.Items[columnNumber];
            // The definition is removed before cells are touched, so the column's width must be
            // read first. It is used to shrink the table at the end.
            table.ColumnsDefinition.Items.RemoveAt(columnNumber);

            // Get the cells we have to delete, there are (could not be) cells which should be remove cause the user have
            // selected a single cell but the cell is part of a bigger cell.
            var cellsToRemove = new List<ReportItem>(table.Cells.Where(cell => cell.GetColumn() == columnNumber));

            foreach (var cellToRemove in cellsToRemove)
            {
                // A cell that starts at the deleted column but spans further loses one column and
                // moves right by one. The general left shift below then moves it back to its
                // original index.
                if (cellToRemove.GetColumnSpan() > 1)
                {
                    cellToRemove.SetColumnSpan(cellToRemove.GetColumnSpan() - 1);
                    cellToRemove.SetColumn(cellToRemove.GetColumn() + 1);

                    continue;
                }

                table.Cells.Remove(cellToRemove);
            }

            // Look at each row, if delete a cell is necesary or reduce the size of a cell is indifferent.
            for (int i = 0; i < table.RowsDefinition.Items.Count; i++)
            {
                // If the cell isn't directly associated with the current column we not have to do anything.
                if (auxiliarTableRepresentation[i, columnNumber] != new Pair<int, int>(i, columnNumber))
                {
                    var realCellIndex = auxiliarTableRepresentation[i, columnNumber];
                    ReportItem firstCell = table.Cells.FirstOrDefault(cell => cell.GetColumn() == realCellIndex.Second &&
                                                                              cell.GetRow() == realCellIndex.First);

                    // Is possible that we have this row so we need to verify that the cell is not
                    // into the auxiliar list.
                    if (null == firstCell || refreshedItems.Contains(firstCell))
                    {
                        continue;
                    }

                    firstCell.SetColumnSpan(firstCell.GetColumnSpan() - 1);
                    // Add the the list of cell refreshed.
                    refreshedItems.Add(firstCell);
                }
            }

            // Change the column index of the column with a higher index that the deleted index
            var cells = from cell in table.Cells where cell.GetColumn() >= columnNumber select cell;
            foreach (var cell in cells)
            {
                cell.SetColumn(cell.GetColumn() - 1);
            }

            // Don't care if the table limits are decreased
            table.Width = table.Width.IncreaseBy(-(columnToRemove.Width.InPixels)).ConvertTo(table.Width.Unit);

            RefreshTableCells(table);
        }

        /// <summary>
        /// Deletes a row.
        /// </summary>
        /// <param name="table">Table to delete the row.</param>
        /// <param name="rowNumber">Row index.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static void DeleteRow(this Table table, int rowNumber)
        {
            RefreshTableCells(table);

            // For avoid infinite loops, I will create an auxiliar representation of the
            // table for look into it.
            var auxiliarTableRepresentation = TableExtensions.GetAuxiliarMatrixTable(table);

            // Auxiliar vars to avoid to refresh multiple times the same cell
            IList<ReportItem> refreshedItems = new List<ReportItem>();

            // Save the value of the height to reduce the report height.
            var rowToRemove = table.RowsDefinition.Items[rowNumber];
            // The row definition is removed before the group check, so Any sees only the rows that
            // remain.
            table.RowsDefinition.Items.RemoveAt(rowNumber);

            // If is the last row of the part of the group it will delete the group.
            if (!string.IsNullOrEmpty(rowToRemove.GroupName) && !table.RowsDefinition.Items.Any(row => row.GroupName == rowToRemove.GroupName))
            {
                DeleteGroupInternal(table, rowToRemove.GroupName);
            }

            // The deleted row's own cells are taken first, so the span pass below can skip cells
            // that start in this row. Those are handled in the loop after it.
            var cellsInRow = new List<ReportItem>(table.Cells.Where(cell => cell.GetRow() == rowNumber)).ToArray();

            // Look at each column, if delete a cell is necesary or reduce the size of a cell is indifferent.
            for (int i = 0; i < table.ColumnsDefinition.Items.Count; i++)
            {
                // If the cell isn't directly associated with the current row we not have to do anything.
                if (auxiliarTableRepresentation[rowNumber, i] != new Pair<int, int>(rowNumber, i))
                {
                    var realCellIndex = auxiliarTableRepresentation[rowNumber, i];
                    ReportItem firstCell = table.Cells.FirstOrDefault(cell => cell.GetColumn() == realCellIndex.Second &&
                                                                              cell.GetRow() == realCellIndex.First);

                    // Is possible that we have this row so we need to verify that the cell is not
                    // into the auxiliar list.
                    if (null == firstCell || refreshedItems.Contains(firstCell) || cellsInRow.Contains(firstCell))
                    {
                        continue;
                    }

                    firstCell.SetRowSpan(firstCell.GetRowSpan() - 1);
                    // Add the the list of cell refreshed.
                    refreshedItems.Add(firstCell);
                }
            }

            // Analyze the cells in the row, a cell can be part of the excluded row and others next rows.
            foreach (var cellInRow in cellsInRow)
            {
                // A cell that starts in the deleted row and spans lower rows keeps its content. It
                // loses one row and moves down one, and the shift below moves it back to
                // rowNumber.
                if (cellInRow.GetRowSpan() > 1)
                {
                    cellInRow.SetRowSpan(cellInRow.GetRowSpan() - 1);
                    cellInRow.SetRow(cellInRow.GetRow() + 1);

                    continue;
                }

                table.Cells.Remove(cellInRow);
            }

            // Change the row index of the row with a higher index that the deleted index
            var cells = from cell in table.Cells where cell.GetRow() > rowNumber select cell;
            foreach (var cell in cells)
            {
                cell.SetRow(cell.GetRow() - 1);
            }

            // Don't care if the table limits are decreased
            table.Height = table.Height.IncreaseBy(-(rowToRemove.Height.InPixels)).ConvertTo(table.Height.Unit);

            RefreshTableCells(table);
        }

        /// <summary>
        /// Removes a group from the specified table.
        /// </summary>
        /// <param name="table">Table to delete the group.</param>
        /// <param name="groupName">Name of the group to delete.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static void DeleteGroup(this Table table, string groupName)
        {
            // If group row is deleted this should have no effect in the parent group, because is first the delete
            // of the group header and then the delete of the footer, so when the footer is deleted the group children
            // will not have row associated and should be remove automatically.
            var rowsToRemove = new List<TabularRow>(table.RowsDefinition.Items.Where(row => row.GroupName == groupName));
            rowsToRemove.Reverse();
            foreach (var row in rowsToRemove)
            {
                // When the group's last row goes, DeleteRow removes the group from the tree on its
                // own.
                table.DeleteRow(table.RowsDefinition.Items.IndexOf(row));
            }
        }

        /// <summary>
        /// Moves one or more columns of the specified table to the specified position.
        /// </summary>
        /// <param name="table">Table to move the columns.</param>
        /// <param name="columnsNumber">Array of columns to move.</param>
        /// <param name="targetPosition">Target position to move the columns.</param>
        /// <returns>True if the columns were succesfully moved, otherwise false.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "..")]
        public static bool MoveColumns(this Table table, int[] columnsNumber, int targetPosition)
        {
            // columnsNumber must be sorted ascending and contiguous. Only its first and last
            // entries are used as the range bounds.
            int higherColumnNumber = columnsNumber[columnsNumber.Length - 1];
            int lowerColumnNumber = columnsNumber[0];
            ICollection<DataObject> cellsThatShouldNotBeMoved = new List<DataObject>();

            Pair<int, int>[,] gridMatrix = TableExtensions.GetAuxiliarMatrixTable(table);

            // First it checks whether the columns that should be moved only contain whole cells to be moved (no parts of a cell
            // that is occupied also by cells that do not belong to this range), and if not it displays a message,
            // because the columns can not be moved.
            Rect columnsToMoveArea = new Rect(new Point(lowerColumnNumber, 0), new Point(higherColumnNumber, gridMatrix.GetUpperBound(0)));

            for (int i = 0; i <= gridMatrix.GetUpperBound(0); i++)
            {
                for (int j = lowerColumnNumber; j <= higherColumnNumber; j++)
                {
                    // This finds slots inside the moved columns that are covered by a spanning
                    // cell whose origin lies outside the range.
                    if (gridMatrix[i, j].First != i || gridMatrix[i, j].Second != j)
                    {
                        if (!columnsToMoveArea.Contains(new Point(gridMatrix[i, j].Second, gridMatrix[i, j].First)))
                        {
                            ReportItem firstCell = table.GetCell(gridMatrix[i, j].First, gridMatrix[i, j].Second);
                            int col = firstCell.GetColumn();
                            int colSpan = firstCell.GetColumnSpan();

                            // A cell that crosses the range boundary can only stay put if the
                            // target still falls inside its own span. Otherwise the move would
                            // split it and is refused. Example: a cell at column 1 with span 3
                            // allows targets 1 to 4.
                            if (targetPosition < col || targetPosition > col + colSpan)
                            {
                                MessageBox.Show(SR.TableColumnCanNotBeMoved);
                                return false;
                            }

                            // Cells recorded here stay where they are, and the index shifts below
                            // skip them.
                            cellsThatShouldNotBeMoved.Add(firstCell);
                        }
                    }
                }
            }

            ReportItem[] cellsToMove = new List<ReportItem>(table.Cells.Where(cell =>
                                          columnsNumber.Contains(cell.GetColumn()))).ToArray();

            // This covers the opposite case: cells that start inside the range but stretch past
            // its last column.
            var columnsWithMergedCells = cellsToMove.Where(cell => cell.GetColumnSpan() > 1);
            foreach (var columnWithMergedCell in columnsWithMergedCells)
            {
                var col = columnWithMergedCell.GetColumn();
                var row = columnWithMergedCell.GetRow();
                var colSpan = columnWithMergedCell.GetColumnSpan();

                // The cell's last column is outside the moved range, so the same
                // target-within-span rule applies.
                if (!columnsToMoveArea.Contains(new Point(col + colSpan - 1, row)))
                {
                    if (targetPosition < col || targetPosition > col + colSpan)
                    {
                        MessageBox.Show(SR.TableColumnCanNotBeMoved);
                        return false;
                    }

                    cellsThatShouldNotBeMoved.Add(columnWithMergedCell);
                }
            }

            for (int i = 0; i <= gridMatrix.GetUpperBound(0); i++)
            {
                // A target past the last column is an append, and there is no slot there to check.
                if (targetPosition <= gridMatrix.GetUpperBound(1))
                {
                    int rowN = gridMatrix[i, targetPosition].First;
                    int colN = gridMatrix[i, targetPosition].Second;
                    // When the target slot falls in the middle of a spanning cell, inserting there
                    // would cut that cell. This is only allowed when that cell was already marked
                    // to stay.
                    if (rowN != i || colN != targetPosition)
                    {
                        // If the cell that we find in this row and column is not contained in the 
                        // 'cellsThatShouldNotBeMoved' collection, the columns can not be moved.
                        if (!cellsThatShouldNotBeMoved.Any(cell => cell.GetRow() == rowN && cell.GetColumn() == colN))
                        {
                            MessageBox.Show(SR.TableColumnCanNotBeMoved);
                            return false;
                        }
                    }
                }
            }

            // The matching definitions are taken once here. ColumnNumber is read again in the loops
            // below, so its value depends on the definitions being renumbered as they are removed and inserted.
            IEnumerable<TabularColumn> columnsToMoveDefinition = table.ColumnsDefinition.Items.Where(column =>
                                                                                  columnsNumber.Contains(column.ColumnNumber)).ToList();

            // The current layout is kept so it can be put back if the move turns out to be invalid.
            List<TabularColumn> originalColumnsDefinition = table.ColumnsDefinition.Items.ToList();
            Dictionary<ReportItem, int> originalCellColumns = table.Cells.ToDictionary(cell => cell, cell => cell.GetColumn());

            // It refreshes the cells, and after that specifies the new columns and row of the desired columns.
            RefreshTableCells(table);

            // Moving right: the columns between the range and the target shift left by the range
            // length, and the moved columns end just before targetPosition.
            if (targetPosition > higherColumnNumber)
            {
                // If the target position is after the columns that shoud be moved, all other cell positions between the
                // higher column that should be moved and the target position, should be decreased with the number of the
                // columns that should be moved.

                // It gets the cells that are between the column that should be moved the last of all and target position.
                var cellsWithColumnsBetween = table.Cells.Where(cell => cell.GetColumn() > higherColumnNumber &&
                                                                        cell.GetColumn() < targetPosition);

                foreach (var cell in cellsWithColumnsBetween)
                {
                    // At this point we should not modify the cells that should not be moved.
                    if (!cellsThatShouldNotBeMoved.Contains(cell))
                    {
                        cell.SetColumn(cell.GetColumn() - columnsNumber.Length);
                    }
                }

                // colCount is the first column index the moved block takes. Example: moving
                // columns 1-2 to target 5 gives 5 - 2 = 3, so the block takes columns 3-4 and the
                // columns 3-4 that lay in between move to 1-2.
                var colCount = targetPosition - columnsNumber.Length;

                foreach (var cell in cellsToMove)
                {
                    // The columns that should not be moved are already positioned correctly, so it does not make
                    // sense to move them one more time, this is just not good for them, so we just want to modify the columns
                    // that should really be moved to the given position.
                    if (!cellsThatShouldNotBeMoved.Contains(cell))
                    {
                        cell.SetColumn(cell.GetColumn() - lowerColumnNumber + colCount);
                    }
                }

                foreach (var column in columnsToMoveDefinition.Reverse())
                {
                    var columnIndex = column.ColumnNumber;
                    // Each definition, the last first, is taken out at its current index and put
                    // in at its offset from the block start. This depends on ColumnNumber
                    // following the definition's current index.
                    table.ColumnsDefinition.Items.RemoveAt(columnIndex);
                    table.ColumnsDefinition.Items.Insert(colCount + columnIndex - lowerColumnNumber, column);
                }
            }
            else
            {
                // If the target position is before the first column that should be moved, cell positions between the target
                // position and the first position of a column that should be moved, should be increased with the number of
                // the columns that should be moved.

                // It gets the cells that are between first position of a column that should be moved and the target position.
                var cellsWithColumnsBetween = table.Cells.Where(cell => cell.GetColumn() >= targetPosition &&
                                                                        cell.GetColumn() < lowerColumnNumber);

                foreach (var cell in cellsWithColumnsBetween)
                {
                    // At this point we should not modify the cells that should not be moved.
                    if (!cellsThatShouldNotBeMoved.Contains(cell))
                    {
                        cell.SetColumn(cell.GetColumn() + columnsNumber.Length);
                    }
                }

                foreach (var cell in cellsToMove)
                {
                    // The columns that should not be moved are already positioned correctly, so it does not make
                    // sense to move them one more time, this is just not good for them, so we just want to modify the columns
                    // that should really be moved to the given position.
                    if (!cellsThatShouldNotBeMoved.Contains(cell))
                    {
                        cell.SetColumn(cell.GetColumn() - lowerColumnNumber + targetPosition);
                    }
                }

                foreach (var column in columnsToMoveDefinition)
                {
                    var columnIndex = column.ColumnNumber;
                    table.ColumnsDefinition.Items.RemoveAt(columnIndex);
                    table.ColumnsDefinition.Items.Insert(targetPosition + columnIndex - lowerColumnNumber, column);
                }
            }

            // It gets the gridmatrix again, as the position of some columns has changed.
            gridMatrix = GetAuxiliarMatrixTable(table);

            // This loop checks that the first cell doesn't overlap another cell even after the columns have been moved.
            // This could happen if there is a cell of a column which was replaced by another cell and is now in the first
            // position, and bigger than the first cell, so this would cause encrusting the cells.
            for (int i = 0; i <= gridMatrix.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= gridMatrix.GetUpperBound(1); j++)
                {
                    // Slots with no covering cell also read (0, 0). Any such slot outside the span
                    // of the cell at (0, 0) counts as an overlap or gap, and the move is reported
                    // as refused. Cells and definitions have already been moved by then, so they
                    // are put back first.
                    if (gridMatrix[i, j].First == 0 && gridMatrix[i, j].Second == 0)
                    {
                        ReportItem firstCell = table.GetCell(0, 0);
                        int colSpan = firstCell.GetColumnSpan();
                        int rowSpan = firstCell.GetRowSpan();

                        if ((colSpan - 1) < j || (rowSpan - 1) < i)
                        {
                            table.ColumnsDefinition.Items.Clear();
                            foreach (var column in originalColumnsDefinition)
                            {
                                table.ColumnsDefinition.Items.Add(column);
                            }

                            foreach (var originalCellColumn in originalCellColumns)
                            {
                                originalCellColumn.Key.SetColumn(originalCellColumn.Value);
                            }

                            RefreshTableCells(table);

                            MessageBox.Show(SR.TableColumnCanNotBeMoved);
                            return false;
                        }
                    }
                }
            }

            RefreshTableCells(table);

            return true;
        }

        /// <summary>
        /// Gets the cell of the table with the specified cell and row.
        /// </summary>
        /// <param name="table">Table with the cell.</param>
        /// <param name="rowNumber">Cell row index.</param>
        /// <param name="columnNumber">Cell column index.</param>
        /// <returns>
        /// <see cref="ReportItem"/> with the specified index, or <see langword="null"/> if there is no cell with the
        /// specified index.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static ReportItem GetCell(this Tabular table, int rowNumber, int columnNumber)
        {
            return table.Cells.FirstOrDefault(cell => cell.GetColumn() == columnNumber && cell.GetRow() == rowNumber);
        }

        /// <summary>
        /// Gets all the cells of a column.
        /// </summary>
        /// <param name="table">Table with, at least, a column.</param>
        /// <param name="columnNumber">Column index.</param>
        /// <returns>Cells with the specified index.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static IEnumerable<ReportItem> GetColumnCells(this Tabular table, int columnNumber)
        {
            return from cell in table.Cells where cell.GetColumn() == columnNumber select cell;
        }

        /// <summary>
        /// Gets all the cells of a row.
        /// </summary>
        /// <param name="table">Table with, at least, a row.</param>
        /// <param name="rowNumber">Row index.</param>
        /// <returns>Cells with the specified index.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static IEnumerable<ReportItem> GetRowCells(this Tabular table, int rowNumber)
        {
            return table.Cells.Where(cell => cell.GetRow() == rowNumber);
        }

        /// <summary>
        /// Gets a specific row of the table.
        /// </summary>
        /// <param name="table">Table with the row</param>
        /// <param name="rowNumber">Row index.</param>
        /// <returns>
        ///     A <see cref="TabularRow"/> with the specified index or <see langword="null"/> if the index is out of bounds.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static TabularRow GetRow(this Tabular table, int rowNumber)
        {
            // Only the upper bound is checked. A negative index reaches the indexer and throws.
            if (table.RowsDefinition.Items.Count > rowNumber)
            {
                return table.RowsDefinition.Items[rowNumber];
            }

            return null;
        }

        /// <summary>
        /// Gets a specific column of the table.
        /// </summary>
        /// <param name="table">Table with the column</param>
        /// <param name="columnNumber">Column index.</param>
        /// <returns>
        ///     A <see cref="TabularColumn"/> with the specified index.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static TabularColumn GetColumn(this Tabular table, int columnNumber)
        {
            // Unlike GetRow, an index outside the range throws instead of returning null.
            return table.ColumnsDefinition.Items[columnNumber];
        }

        /// <summary>
        /// Gets the number of groups of the rows definition.
        /// </summary>
        /// <param name="tabularRows">Table row definition.</param>
        /// <returns>Number of the groups.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table can not be null")]
        public static int GetGroupsCount(this TabularRows tabularRows)
        {
            // Tables without groups will return 0.
            if (null == tabularRows.Groups || tabularRows.Groups.Count == 0)
            {
                return 0;
            }

            int groups = 0;
            // Groups form a single chain, where each group's first child is the next level down.
            // Only Children[0] is followed, so sibling groups are never counted.
            Group currentGroup = tabularRows.Groups[0];

            while (currentGroup != null)
            {
                groups++;

                if (currentGroup.Children != null && currentGroup.Children.Count > 0)
                {
                    currentGroup = currentGroup.Children[0];
                }
                else
                {
                    currentGroup = null;
                }
            }

            return groups;
        }

        /// <summary>
        /// Gets a value indicating whether any group footer rows missing in the specified table.
        /// </summary>
        /// <param name="table">Table to check the footer rows.</param>
        /// <returns><see langword="true"/> if any group footer row is missing, otherwise <see langword="false"/>.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "..")]
        public static bool IsAnyGroupFooterMissing(this Table table)
        {
            IEnumerable<TabularRow> headers = table.RowsDefinition.Items.Where(item => item.Type == RowType.GroupHeader);
            IEnumerable<TabularRow> footers = table.RowsDefinition.Items.Where(item => item.Type == RowType.GroupFooter);

            foreach (var header in headers)
            {
                string groupName = header.GroupName;
                if (!footers.Any(row => row.GroupName == groupName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether the DataObject is a ReportItem of the table or not.
        /// </summary>
        /// <param name="item">DataObject to check.</param>
        /// <returns>True if the DataObject is a cell, otherwise false.</returns>
        public static bool IsTablixCell(DataObject item)
        {
            ReportItem cell = item as ReportItem;
            return cell != null && cell.Parent != null && cell.Parent.GetType() == typeof(Table);
        }

        /// <summary>
        /// Checks if the cell of the table is from a odd row.
        /// </summary>
        /// <param name="item">DataObject to check.</param>
        /// <returns>True if the cell row index is even, otherwise false.</returns>
        public static bool IsOddRowCell(DataObject item)
        {
            // Zero-based row index: this returns true for rows 0, 2, 4 and so on.
            if (item.GetRow() % 2 == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the group with the specified groupName.
        /// </summary>
        /// <param name="table">Table to get the group from.</param>
        /// <param name="groupName">Name of the group to get.</param>
        /// <returns><see cref="Group"/> named as the specified group name.</returns>
        /// <remarks>
        /// If the group is not found the method returned <c>null</c>.
        /// </remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Table will never be null")]
        public static Group GetGroup(this Tabular table, string groupName)
        {
            // Tables without groups will return null.
            if (null == table.RowsDefinition.Groups || table.RowsDefinition.Groups.Count == 0)
            {
                return null;
            }

            // This walks the same first-child chain as GetGroupsCount. When nothing matches, the
            // loop ends with currentGroup null, so null is returned.
            Group currentGroup = table.RowsDefinition.Groups[0];

            while (currentGroup != null)
            {
                if (currentGroup.Name == groupName)
                {
                    return currentGroup;
                }

                if (currentGroup.Children != null && currentGroup.Children.Count > 0)
                {
                    currentGroup = currentGroup.Children[0];
                }
                else
                {
                    currentGroup = null;
                }
            }

            return currentGroup;
        }

        /// <summary>
        /// Verifies whether the specified sequence of <see cref="ReportItem"/> can be merged.
        /// </summary>
        /// <param name="table">Table with the selected items.</param>
        /// <param name="selectedItems">Sequence of <see cref="ReportItem"/>
        /// to check if can be merged (Can be empty).</param>
        /// <returns>
        /// 	<see langfword="true"/> if the specified sequence of <see cref="ReportItem"/> can be merged,
        ///     otherwise <see langfword="false"/>.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body", Justification = "..")]
        public static bool CanBeMerged(this Table table, IList<ReportItem> selectedItems)
        {
            // An empty selection is rejected here, before GetMinMaxValues would leave its bounds
            // at Int32.MaxValue and Int32.MinValue.
            if (selectedItems.Count == 0)
            {
                return false;
            }

            // Check whether the selected cells are from a group, if they are not from a group, and they are not all from the same rown type
            // we return false, but if they are from group, they have to be all from the same group of course.
            TabularRow firstRow = table.GetRow(selectedItems[0].GetRow());
            // GetRow returns null for a row index past the end, so selected items must sit in
            // existing rows.
            RowType currentRowType = firstRow.Type;

            // Cells can only be merged within one row type, such as header, detail or footer.
            if (selectedItems.Any(selectedItem => !(table.GetRow(selectedItem.GetRow()).Type == currentRowType)))
            {
                return false;
            }

            // Group header or footer rows must also belong to the same group, since rows of one
            // type can belong to different groups.
            if (currentRowType == RowType.GroupHeader || currentRowType == RowType.GroupFooter)
            {
                var groupName = firstRow.GroupName;
                if (selectedItems.Any(item => table.GetRow(item.GetRow()).GroupName != groupName))
                {
                    return false;
                }
            }

            // This calculus is used to create a little 'grid' that'll fit the selected cells.
            int minColIndex;
            int minRowIndex;
            int maxXIndex;
            int maxYIndex;
            GetMinMaxValues(selectedItems, out minColIndex, out minRowIndex, out maxXIndex, out maxYIndex);

            // The max values are exclusive ends (position plus span), so the differences are the
            // box size. Example: cells covering columns 2-4 and rows 1-2 give 3 × 2.
            int horizontalCells = maxXIndex - minColIndex;
            int verticalCells = maxYIndex - minRowIndex;

            bool[,] gridCellCovered = new bool[horizontalCells, verticalCells];

            // With all cell vertical and horizontal position and spans, we create this
            // matrix saying that cell[x,y] is a part of any of the selected cells.
            InitializeMatrixCells(gridCellCovered, horizontalCells, verticalCells);
            foreach (ReportItem item in selectedItems)
            {
                CheckCells(gridCellCovered, item, minColIndex, minRowIndex);
            }

            // If in any element of the matrix a cell is not covered, so any cell should be part
            // of an already selected cell.
            for (int x = 0; x < horizontalCells; x++)
            {
                for (int y = 0; y < verticalCells; y++)
                {
                    if (gridCellCovered[x, y] == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Verifies whether the specified sequence of <see cref="ReportItem"/> can be copied.
        /// </summary>
        /// <param name="table">Table with the selected items.</param>
        /// <param name="selectedItems">Sequence of <see cref="ReportItem"/>
        /// to check if can be copied (Can be empty).</param>
        /// <returns>
        /// 	<see langfword="true"/> if the specified sequence of <see cref="ReportItem"/> can be copied,
        ///     otherwise <see langfword="false"/>.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body", Justification = "..")]
        public static bool CanBeCopied(this Table table, IList<ReportItem> selectedItems)
        {
            DataContract.NotNull(table, "table");

            if (selectedItems.Count == 0)
            {
                return false;
            }

            // This calculus is used to create a little 'grid' that'll fit the selected cells.
            int minColIndex;
            int minRowIndex;
            int maxXIndex;
            int maxYIndex;
            GetMinMaxValues(selectedItems, out minColIndex, out minRowIndex, out maxXIndex, out maxYIndex);

            int horizontalCells = maxXIndex - minColIndex;
            int verticalCells = maxYIndex - minRowIndex;

            // This check matches CanBeMerged, but without the row-type and group rules: any
            // rectangular selection can be copied.
            bool[,] gridCellCovered = new bool[horizontalCells, verticalCells];

            // With all cell vertical and horizontal position and spans, we create this
            // matrix saying that cell[x,y] is a part of any of the selected cells.
            InitializeMatrixCells(gridCellCovered, horizontalCells, verticalCells);
            foreach (var item in selectedItems)
            {
                CheckCells(gridCellCovered, item, minColIndex, minRowIndex);
            }

            // If in any element of the matrix a cell is not covered, so any cell should be part
            // of an already selected cell.
            for (int x = 0; x < horizontalCells; x++)
            {
                for (int y = 0; y < verticalCells; y++)
                {
                    if (gridCellCovered[x, y] == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Merges the cells of the specified table.
        /// </summary>
        /// <param name="table">Table with the cells to merge.</param>
        /// <param name="cellsToMerge">Cells to merge in the specified table.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "..")]
        public static void MergeCells(this Table table, IList<ReportItem> cellsToMerge)
        {
            RefreshTableCells(table);

            // The main cell is the selected cell at the smallest column and smallest row. If no
            // single cell sits at both, this is null and the next line throws.
            ReportItem mainCell = GetFirstCell(cellsToMerge);

            // Save the current location of the cell.
            int mainCellColumn = mainCell.GetColumn();
            int mainCellRow = mainCell.GetRow();

            // Calculate how many columns with we need.
            int columnSpan, rowSpan;
            // The new spans reach from the main cell's corner to the furthest bottom-right edge
            // among the selected cells. Example: the main cell at (0, 0) and another cell at (1,
            // 2) with span 1 give ColumnSpan 3 and RowSpan 2.
            GetNecesaryColRowSpan(mainCell, cellsToMerge, out columnSpan, out rowSpan);

            // The position is written back along with the new spans, so all four attached values
            // are set on the cell together.
            mainCell.SetColumn(mainCellColumn);
            mainCell.SetRow(mainCellRow);
            mainCell.SetRowSpan(rowSpan);
            mainCell.SetColumnSpan(columnSpan);

            // Remove the other selected cells.
            foreach (var cell in cellsToMerge)
            {
                // Only the main cell survives. Content in the other selected cells is dropped, and
                // covering the area is left to the caller through CanBeMerged.
                if (cell != mainCell)
                {
                    table.Cells.Remove(cell);
                }
            }
        }

        /// <summary>
        /// Split the specified cell for the specified table.
        /// </summary>
        /// <param name="table">Table with the cell to split.</param>
        /// <param name="splittedCell">Cell to split.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "splitted", Justification = "..")]
        public static void SplitCell(this Table table, ReportItem splittedCell)
        {
            RefreshTableCells(table);

            int currentColumn = splittedCell.GetColumn();
            int currentRow = splittedCell.GetRow();
            int rowSpan = splittedCell.GetRowSpan();
            int columnSpan = splittedCell.GetColumnSpan();

            // The cell is reduced to its top-left slot before the loop fills every other slot it
            // covered.
            splittedCell.SetColumnSpan(1);
            splittedCell.SetRowSpan(1);

            for (int i = 0; i < columnSpan; i++)
            {
                for (int j = 0; j < rowSpan; j++)
                {
                    // The origin slot (0, 0) is the existing cell itself. Each other covered slot
                    // gets a new label that copies its format.
                    if (j != 0 || i != 0)
                    {
                        Label newItem = new Label();
                        newItem.SetColumn(currentColumn + i);
                        newItem.SetRow(currentRow + j);

                        CopyCellFormat(splittedCell, newItem);

                        table.Cells.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the position of the new group header row.
        /// </summary>
        /// <param name="table">Table to get the group header row position.</param>
        /// <param name="groupName">Name of the group header row.</param>
        /// <returns>The position of the new group header row.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Compare(System.String,System.String)", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "..")]
        public static int GetGroupHeaderPosition(this Table table, string groupName)
        {
            List<TabularRow> headers = table.RowsDefinition.Items.Where(row => row.Type == RowType.GroupHeader).ToList();

            if (headers.Count() > 0)
            {
                int i = 0;
                // Headers are kept in ordinal name order. The new header goes in front of the
                // first header whose group name is not smaller. String.Compare here depends on the
                // current culture.
                while (headers.Count > i && String.Compare(groupName, headers[i].GroupName) > 0)
                {
                    i++;
                }

                if (headers.Count > i)
                {
                    // The new header takes this existing header's index, so the existing one moves
                    // down.
                    return table.RowsDefinition.Items.IndexOf(headers[i]);
                }
            }

            // If we arrive here is because the group should be the last header but before a detail.
            TabularRow firstDetail = table.RowsDefinition.Items.FirstOrDefault(row => row.Type == RowType.Detail);
            return table.RowsDefinition.Items.IndexOf(firstDetail);
        }

        /// <summary>
        /// Gets the position of the new group footer row.
        /// </summary>
        /// <param name="table">Table to get the group footer row position.</param>
        /// <param name="groupName">Name of the group footer row.</param>
        /// <returns>The position of the new group footer row.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Compare(System.String,System.String)", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "..")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "groupName", Justification = "..")]
        public static int GetGroupFooterPosition(this Table table, string groupName)
        {
            List<TabularRow> footers = table.RowsDefinition.Items.Where(row => row.Type == RowType.GroupFooter).ToList();

            if (footers.Count() > 0)
            {
                // Footers are scanned from the last one backwards, so nesting mirrors the headers:
                // the new footer lands right after the last footer whose name is not smaller than
                // its own.
                int i = footers.Count();
                while (i > 0 && String.Compare(groupName, footers[i - 1].GroupName) > 0)
                {
                    i--;
                }

                if (i > 0)
                {
                    return table.RowsDefinition.Items.IndexOf(footers[i - 1]) + 1;
                }
            }

            // If we arrive here is because the group should be the first footer, right after the last detail.
            TabularRow lastDetail = table.RowsDefinition.Items.LastOrDefault(row => row.Type == RowType.Detail);
            // When there is no such footer, the new footer goes right after the last detail row.
            // With no detail row this gives 0.
            return table.RowsDefinition.Items.IndexOf(lastDetail) + 1;
        }

        /// <summary>
        /// Copies the cell format from the source cell to the target cell.
        /// </summary>
        /// <param name="source">Source cell.</param>
        /// <param name="target">Target cell.</param>
        public static void CopyCellFormat(DataObject source, DataObject target)
        {
            // Set format settings to the new cell
            if (source == null || target == null)
                return;

            // Only properties named in the list are copied. Several type lists share names such as
            // Background, so one name can match on either a Label or an Image.
            var properties =
                from property in source.GetDataType().GetProperties(true)
                where _enabledCellPropertiesToCopy.Contains(property.Name)
                select property;

            foreach (var prop in properties)
            {
                var property = target.GetDataType().GetProperties(true)
                    .FirstOrDefault(p => p.Name == prop.Name);

                // The target must have a property with the same name and type. Values still at
                // their default are skipped, so the target keeps its own default.
                if (property != null && prop.GetDataType() == property.GetDataType() &&
                    !prop.HasDefaultValue(source))
                {
                    property.SetValue(target, prop.GetValue(source));
                }
            }
        }

        /// <summary>
        /// Gets the top left corner position of the cell.
        /// </summary>
        /// <param name="cell">Cell to get its top left corner.</param>
        /// <returns>Top left corner of the cell.</returns>
        public static Point GetCellPosition(DataObject cell)
        {
            ReportItem parent = cell as ReportItem;
            if (parent == null)
            {
                return new Point(0, 0);
            }

            Table table = parent.Parent as Table;

            if (table == null)
            {
                return new Point(0, 0);
            }

            int column = cell.GetColumn();
            // Positions start inside the table's left and top border and add the sizes of every
            // column and row before the cell. Example: a table at left 10 with border 1 and
            // columns of 40 and 60 places column 2 at x = 111.
            double left = table.Left.InPixels + table.BorderThickness.Left.InPixels;
            for (int i = 0; i < column; i++)
            {
                left += table.GetColumn(i).Width.InPixels;
            }

            int row = cell.GetRow();
            double top = table.Top.InPixels + table.BorderThickness.Top.InPixels;
            for (int i = 0; i < row; i++)
            {
                // GetRow returns null for a row index past the end, so the cell's row must be
                // within the defined rows.
                top += table.GetRow(i).Height.InPixels;
            }

            return new Point(left, top);
        }

        /// <summary>
        /// Gets the height and width of the cell.
        /// </summary>
        /// <param name="cell">Cell to get its height and width.</param>
        /// <returns>Height and width of the cell.</returns>
        public static Size GetCellSize(DataObject cell)
        {
            ReportItem parent = cell as ReportItem;
            if (parent == null)
            {
                return new Size(0, 0);
            }

            Table table = parent.Parent as Table;
            if (table == null)
            {
                return new Size(0, 0);
            }

            int columnSpan = cell.GetColumnSpan();
            int rowSpan = cell.GetRowSpan();
            int row = cell.GetRow();
            int column = cell.GetColumn();

            double width = 0;
            double height = 0;

            // Width and height are the sums of the spanned columns and rows. Spans reaching past
            // the grid throw, or return a null row.
            for (int i = 0; i < columnSpan; i++)
            {
                TabularColumn col = table.GetColumn(column + i);
                width += col.Width.InPixels;
            }

            for (int i = 0; i < rowSpan; i++)
            {
                TabularRow ro = table.GetRow(row + i);
                height += ro.Height.InPixels;
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Returns a matrix with the specified table and returns the real cell index of any cell.
        /// </summary>
        /// <param name="table">Table to write in the matrix.</param>
        /// <returns>Matrix of table with the real cell index.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body", Justification = ".")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Return", Justification = "-")]
        public static Pair<int, int>[,] GetAuxiliarMatrixTable(Table table)
        {
            // Each entry holds the (row, column) of the top-left cell covering that slot, so a
            // spanned cell's origin can be found from any slot it covers. Slots covered by no cell
            // keep the default pair (0, 0), which reads the same as a slot covered by the cell at
            // row 0, column 0. Example: a cell at row 1, column 2 with RowSpan 2 and ColumnSpan 3
            // writes (1, 2) into rows 1-2, columns 2-4.
            var matrix = new Pair<int, int>[table.RowsDefinition.Items.Count, table.ColumnsDefinition.Items.Count];

            foreach (var cell in table.Cells)
            {
                var columnStart = cell.GetColumn();
                var rowStart = cell.GetRow();

                var rowSpan = cell.GetRowSpan();
                var columnSpan = cell.GetColumnSpan();

                for (int i = 0; i < columnSpan; i++)
                {
                    for (int j = 0; j < rowSpan; j++)
                    {
                        // Indexing goes out of range when a cell's position plus span passes the
                        // row or column count, so spans must stay inside the defined grid before
                        // this is called.
                        matrix[rowStart + j, columnStart + i] = new Pair<int, int>(rowStart, columnStart);
                    }
                }
            }

            return matrix;
        }

        /// <summary>
        /// Refresh the grid cells.
        /// </summary>
        private static void RefreshTableCells(Table table)
        {
            // ReScan the grid, but is necesary add and delete a piece of UI.
            var auxiliarLabel = new Label();
            // Adding and then removing a throwaway label makes the cell collection raise its
            // change notifications, so the grid rescans cell positions. Every structural edit
            // calls this before and after it runs.
            table.Cells.Add(auxiliarLabel);
            table.Cells.Remove(auxiliarLabel);
        }

        /// <summary>
        /// Initializes the matrix cells of the selected items.
        /// </summary>
        /// <param name="matrixCells">Matrix to store the cells.</param>
        /// <param name="x">Number of horizantal cells.</param>
        /// <param name="y">Number of vertical cells.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "0#", Justification = "Have to be multidimensional")]
        private static void InitializeMatrixCells(bool[,] matrixCells, int x, int y)
        {
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    matrixCells[i, j] = false;
                }
            }
        }

        /// <summary>
        /// Marks the cells in the specified <see cref="ReportItem"/>.
        /// </summary>
        /// <param name="matrixCells">Matrix to store the cells.</param>
        /// <param name="cell">Cell to analyze.</param>
        /// <param name="minX">Min value of x intex.</param>
        /// <param name="minY">Min value of y index.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "0#", Justification = "Have to be multidimensional")]
        private static void CheckCells(bool[,] matrixCells, ReportItem cell, int minX, int minY)
        {
            for (int i = 0; i < cell.GetColumnSpan(); i++)
            {
                for (int j = 0; j < cell.GetRowSpan(); j++)
                {
                    matrixCells[cell.GetColumn() - minX + i, cell.GetRow() - minY + j] = true;
                }
            }
        }

        /// <summary>
        /// Gets the min and max value of the selected items in order to create a temp
        /// auxiliar array to store the 'ghost' cells of the selected cells.
        /// </summary>
        /// <param name="selectedItems">Items selected.</param>
        /// <param name="minX">Min of the x index.</param>
        /// <param name="minY">Min of the y index.</param>
        /// <param name="maxX">Max of the x index.</param>
        /// <param name="maxY">Max of the y index.</param>
        private static void GetMinMaxValues(IEnumerable<ReportItem> selectedItems, out int minX, out int minY, out int maxX, out int maxY)
        {
            // Starting values are the int extremes, so the first item sets every bound. The max
            // values are exclusive: column plus span.
            int minCol = Int32.MaxValue;
            int minRow = Int32.MaxValue;
            int maxCol = Int32.MinValue;
            int maxRow = Int32.MinValue;

            foreach (var item in selectedItems)
            {
                if (item.GetColumn() < minCol)
                {
                    minCol = item.GetColumn();
                }

                if (item.GetRow() < minRow)
                {
                    minRow = item.GetRow();
                }

                if (item.GetColumn() + item.GetColumnSpan() > maxCol)
                {
                    maxCol = item.GetColumn() + item.GetColumnSpan();
                }

                if (item.GetRow() + item.GetRowSpan() > maxRow)
                {
                    maxRow = item.GetRow() + item.GetRowSpan();
                }
            }

            minX = minCol;
            minY = minRow;
            maxX = maxCol;
            maxY = maxRow;
        }

        /// <summary>
        /// Gets the first cell of the selected items.
        /// </summary>
        /// <param name="selectedItems">Items selected.</param>
        /// <returns>First cell of the selected items.</returns>
        private static ReportItem GetFirstCell(IEnumerable<ReportItem> selectedItems)
        {
            int minCol = Int32.MaxValue;
            int minRow = Int32.MaxValue;

            foreach (var item in selectedItems)
            {
                if (item.GetColumn() < minCol)
                {
                    minCol = item.GetColumn();
                }

                if (item.GetRow() < minRow)
                {
                    minRow = item.GetRow();
                }
            }

            return selectedItems.FirstOrDefault(selectedItem => selectedItem.GetRow() == minRow && selectedItem.GetColumn() == minCol);
        }

        /// <summary>
        /// Gets the colspan of the cell to create the merge of cells.
        /// </summary>
        /// <param name="firstCell">First cell of the cells selected.</param>
        /// <param name="cells">Cells selected.</param>
        /// <param name="col">Column span of the merge of cells.</param>
        /// <param name="row">Row span of the merge of cells.</param>
        private static void GetNecesaryColRowSpan(ReportItem firstCell, IEnumerable<ReportItem> cells, out int col, out int row)
        {
            int rowSpanRetValue = firstCell.GetRowSpan();
            int colSpanRetValue = firstCell.GetColumnSpan();

            foreach (var cell in cells)
            {
                if (cell != firstCell)
                {
                    // The span needed to reach this cell's far edge, counted from the main cell's
                    // start. Only the largest one is kept.
                    var currentColSpan = cell.GetColumn() + cell.GetColumnSpan() - firstCell.GetColumn();
                    if (colSpanRetValue < currentColSpan)
                    {
                        colSpanRetValue = currentColSpan;
                    }

                    var currentRowSpan = cell.GetRow() + cell.GetRowSpan() - firstCell.GetRow();
                    if (rowSpanRetValue < currentRowSpan)
                    {
                        rowSpanRetValue = currentRowSpan;
                    }
                }
            }

            row = rowSpanRetValue;
            col = colSpanRetValue;
        }

        /// <summary>
        /// Deletes the specified grouping from the table, if the group is not the detail.
        /// </summary>
        private static void DeleteGroupInternal(Table table, string groupName)
        {
            // Can not be a detail group.
            Group detailGroup = table.RowsDefinition.Groups[0];

            // A group can only be removed after its last row is gone. DeleteRow calls this only
            // after that check.
            if (table.RowsDefinition.Items.Any(row => row.GroupName == groupName))
            {
                throw new ArgumentException(SR.CannotDeleteAssociatedGroupErrorMsg, "groupName");
            }

            // This does nothing when the root has no children, or when the group is the detail
            // group. The detail group has to stay in the tree.
            if ((null == detailGroup.Children) || (0 == detailGroup.Children.Count) || groupName == DetailGroupName)
            {
                // No more group, so don't do anything.
                return;
            }

            Group parentGroup = null;
            detailGroup = table.RowsDefinition.Groups[0];
            // This walks the first-child chain to the named group while remembering its parent.
            // The name must be on the chain, or the walk hits a group with no children and throws.
            while (detailGroup.Name != groupName)
            {
                parentGroup = detailGroup;
                detailGroup = parentGroup.Children[0];
            }

            // The removed group's single child is lifted into its place. Only the first child is
            // kept.
            Group childGroup = detailGroup.Children[0];

            detailGroup.Children.Clear();

            // If the group we want to remove is the parent of all groups, we only have to register the new tree.
            if (parentGroup != null)
            {
                parentGroup.Children.Clear();
                parentGroup.Children.Add(childGroup);
            }
            else
            {
                // Is the root group.
                table.RowsDefinition.Groups.Clear();
                table.RowsDefinition.Groups.Add(childGroup);
            }
        }

        /// <summary>
        /// Creates a row.
        /// </summary>
        /// <param name="table">Table with the tabularrows definition.</param>
        /// <param name="type">Row type.</param>
        /// <param name="height">Row height.</param>
        /// <param name="groupName">Group name.</param>
        /// <returns>The created row, or <see langword="null"/> for an unknown row type.</returns>
        private static TabularRow CreateRow(Table table, RowType type, Measure height, string groupName)
        {
            switch (type)
            {
                case RowType.Header:
                    return new HeaderRow() { Height = height, RepeatInNewPage = true };

                case RowType.Detail:

                    // If doesnt exist a group for the detail we have to add it, but maybe the group is defined, so we just check it
                    if (!ExistGroup(table, DetailGroupName))
                    {
                        CreateGroup(table, DetailGroupName, null, null, null);
                    }

                    return new DetailRow() { Height = height, GroupName = DetailGroupName };
                case RowType.Footer:
                    return new FooterRow() { Height = height };
                case RowType.GroupHeader:

                    // If doesnt exist the group we have to add it, but maybe the group is defined, so we just check it
                    if (!ExistGroup(table, groupName))
                    {
                        CreateGroup(table, groupName, null, null, null);
                    }

                    return new GroupHeaderRow() { Height = height, GroupName = groupName };

                case RowType.GroupFooter:

                    // If doesnt exist the group we have to add it, but maybe the group is defined, so we just check it
                    if (!ExistGroup(table, groupName))
                    {
                        CreateGroup(table, groupName, null, null, null);
                    }

                    return new GroupFooterRow() { Height = height, GroupName = groupName };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates the group with the specified name.
        /// </summary>
        /// <param name="table">Table to create the group.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="groupByExpressions">Groupings of the group.</param>
        /// <param name="sortExpressions">Sortings of the group.</param>
        /// <param name="filterExpressions">Filters of the group.</param>
        private static void CreateGroup(Table table, string groupName, IEnumerable<GroupExpression> groupByExpressions, IEnumerable<SortExpression> sortExpressions, IEnumerable<Filter> filterExpressions)
        {
            var group = new Group() { Name = groupName };

            if (null != filterExpressions)
            {
                group.Filters.AddRange(filterExpressions);
            }

            if (null != groupByExpressions)
            {
                group.GroupExpressions.AddRange(groupByExpressions);
            }

            if (null != sortExpressions)
            {
                group.SortExpressions.AddRange(sortExpressions);
            }

            // If the table is empty, we create a group, that is the detail/outline.
            if (table.RowsDefinition.Groups.Count == 0)
            {
                // The first group created becomes the detail group, which is always the innermost
                // level.
                group.IsDetail = true;

                table.RowsDefinition.Groups.Add(group);

                return;
            }

            // When the only group is the detail group, the new group becomes the root and wraps
            // it.
            if (table.RowsDefinition.Groups.Count == 1 && table.RowsDefinition.Groups[0].IsDetail)
            {
                var detailGroup = table.RowsDefinition.Groups[0];
                group.Children.Add(detailGroup);
                table.RowsDefinition.Groups.Clear();
                table.RowsDefinition.Groups.Add(group);
                return;
            }

            // If the detail group is not the root group we have to move the creation of the new group accordingly.
            Group aux = table.RowsDefinition.Groups[0];
            Group parent = null;
            // Otherwise the walk finds the detail group at the bottom of the chain, and the new
            // group goes between it and its parent. The new group then sits directly above the
            // detail level.
            while (!aux.IsDetail)
            {
                parent = aux;
                aux = aux.Children[0];
            }

            if (null != parent)
            {
                parent.Children.Remove(aux);
                group.Children.Add(aux);
                parent.Children.Add(group);
            }
        }

        /// <summary>
        /// Verifies whether the specified group exists in the table.
        /// </summary>
        /// <param name="table">Table to check.</param>
        /// <param name="groupName">Name of the group to verify.</param>
        /// <returns>
        /// 	<see langword="true"/> if the group exists, otherwise <see langword="false"/>.
        /// </returns>
        private static bool ExistGroup(Table table, string groupName)
        {
            // Tables without groups will return false.
            if (null == table.RowsDefinition.Groups || table.RowsDefinition.Groups.Count == 0)
            {
                return false;
            }

            Group currentGroup = table.RowsDefinition.Groups[0];

            while (currentGroup != null)
            {
                if (currentGroup.Name == groupName)
                {
                    return true;
                }

                if (currentGroup.Children != null && currentGroup.Children.Count > 0)
                {
                    currentGroup = currentGroup.Children[0];
                }
                else
                {
                    currentGroup = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the width to increment for this table.
        /// </summary>
        /// <param name="table">Table to increment it width.</param>
        /// <returns>How much the width have to be incremented.</returns>
        private static double GetWidthToIncrement(Table table)
        {
            // This returns the inner width minus the column widths. A negative value means the
            // columns overflow. Example: width 402 with borders of 1 on each side and columns
            // totalling 420 gives -20.
            double width = table.Width.InPixels - table.BorderThickness.Left.InPixels  - table.BorderThickness.Right.InPixels;

            foreach (var column in table.ColumnsDefinition.Items)
            {
                width -= column.Width.InPixels;
            }

            return width;
        }

        /// <summary>
        /// Gets the height to increment for this table.
        /// </summary>
        /// <param name="table">Table to increment it height.</param>
        /// <returns>How much the height have to be incremented.</returns>
        private static double GetHeightToIncrement(Table table)
        {
            // Same rule for height: a negative value is how much the rows overflow the inner
            // height.
            double height = table.Height.InPixels - table.BorderThickness.Top.InPixels - table.BorderThickness.Bottom.InPixels;

            foreach (var row in table.RowsDefinition.Items)
            {
                height -= row.Height.InPixels;
            }

            return height;
        }

        /// <summary>
        /// Create a label for the table with the specified properties.
        /// </summary>
        /// <param name="value">Binding value.</param>
        /// <param name="row">New label row.</param>
        /// <param name="column">New label column.</param>
        /// <returns>Label created.</returns>
        private static Label CreateLabel(string value, int row, int column)
        {
            Label newItem = new Label() { CanGrow = true, Text = value };
            // A binding is added only for non-empty text. Empty labels created for new rows and
            // columns get none.
            if (!string.IsNullOrEmpty(value))
            {
                newItem.Bindings.Add(new Binding()
                {
                    Mode = BindingMode.OnlyOnce,
                    Source = value,
                    Target = "Text"
                });
            }

            newItem.SetRow(row);
            newItem.SetColumn(column);
            return newItem;
        }

        #endregion Methods
    }
}
