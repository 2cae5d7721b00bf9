/*
 * Declares how report items are placed on a worksheet. It holds settable row, column, span and
 * offset state, plus column widths and row heights, and maps an item or key to column and row
 * data.
 */
using System.Collections.Generic;

namespace Synetors.Reports.Excel
{
	using Synetors.Reports.Instance;

	internal interface ILayoutManager
	{
		int Row { get; set; }
		int Column { get; set; }
		int RowSpan { get; set; }
		short ColumnSpan { get; set; }
		int RowOffset { get; set; }

		double ExtraOffset { get; set; }

		IList<long> WorksheetColumnWidths { get; }
		IList<long> RowHeights { get; }

		Section Section { get; set; }

		Synetors.Documents.Excel.WorksheetCell CurrentCell { get; }

		ColumnData GetColumnDataForItem(ReportItem item);
		ColumnData GetColumnDataForItem(ItemColumnKey itemColumnKey);

		/// <summary>
		/// Unlike the column lookup, the row lookup also takes an alignment tolerance for matching
		/// rows.
		/// </summary>
		RowData GetRowDataForItem(ReportItem item, long alignmentTolerance);
		RowData GetRowDataForItem(ItemRowKey itemRowKey, long alignmentTolerance);

		void AdjustCellPosition(ReportItem item);

		IList<int> CalculateColspansForTable(int firstTableColumn, Table table);
		IList<int> CalculateRowspansForTable(int firstTableRow, Table table);

		void UnmergeRegion();
	}
}
