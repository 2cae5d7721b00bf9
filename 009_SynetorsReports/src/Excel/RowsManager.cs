using System;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Excel
{
	using Synetors.Reports.Instance;

	/// <summary>
	/// Builds the list of worksheet row heights for one section by slicing rows so that every
	/// item's top and bottom fall on a row boundary. Heights are kept in twips.
	/// </summary>
	internal class RowsManager : ReportItemVisitorBase
	{
		/// <summary>
		/// Upper limit for a single row height in twips. Taller rows are split into several rows of
		/// at most this height by GenerateHeights.
		/// </summary>
		const int MaxRowHeight = 8180;
		readonly List<long> _rowHeights;

		// positions are stored in absolute units, not in points
		internal List<long> RowHeights
		{
			get { return _rowHeights; }
		}

		/// <summary>
		/// Converted from twips to points in the constructor, because the overlap test compares it
		/// with point positions.
		/// </summary>
		readonly long _horizontalAlignmentToleranceInPoints;
		/// <summary>
		/// Kept in twips, since row lookups compare it with twip heights.
		/// </summary>
		readonly long _verticalAlignmentTolerance;

		readonly Section _section;
		readonly int _rowOffset;

		bool _inTable = false;
		long[] _tableRows;
		long _tableTop;

		internal RowsManager(int rowOffset, long horizontalAlignmentTolerance, long verticalAlignmentTolerance)
		{
			_rowOffset = rowOffset;

			_horizontalAlignmentToleranceInPoints = (long)Measure.ConvertTo(horizontalAlignmentTolerance, Unit.Twip, Unit.PostScriptPoint);
			_verticalAlignmentTolerance = verticalAlignmentTolerance;
			_rowHeights = new List<long>();
		}

		internal RowsManager(Section section, int rowOffset, long horizontalAlignmentTolerance, long verticalAlignmentTolerance)
			: this(rowOffset, horizontalAlignmentTolerance, verticalAlignmentTolerance)
		{
			_section = section;
		}

		public override void VisitEnter(Table table)
		{
			DataContract.NotNull(table, "table");
			AddNewItem(table);

			_inTable = true;
			// Table cell items are placed by table record rather than by their own position, so
			// the table top and record heights are cached in twips for GetCellItemData.
			_tableTop = (long)Measure.ConvertTo(table.PositionYInPt, Unit.PostScriptPoint, Unit.Twip);
			_tableRows = table.Records
				.Select(tr => (long)Measure.ConvertTo(tr.HeightInPt, Unit.PostScriptPoint, Unit.Twip)).ToArray();
		}

		public override void VisitLeave(Table table)
		{
			_inTable = false;
			_tableRows = null;
			_tableTop = 0;
		}

		public override void VisitEnter(Fragment fragment)
		{
            AddNewItem(fragment);
		}

		public override void VisitEnter(Section section)
		{
			DataContract.NotNull(section, "section");
			// The section is laid out from its own top, so its items' positions are relative to
			// zero.
			section.PositionYInPt = 0;
			section.HeightInPt = Measure.ConvertTo(section.SafeHeight, Unit.Pixel, Unit.PostScriptPoint);

            AddNewItem(section);
		}

		public override void VisitLeave(Label label)
		{
			AddNewItem(label);
		}

		public override void VisitLeave(Chart chart)
		{
			this.AddNewItem(chart);
		}

		public override void VisitLeave(Image image)
		{
			AddNewItem(image);
		}

		public override void VisitEnter()
		{
			// Tables must be trimmed and overlaps moved before the measuring pass, because both
			// change the positions and heights that AddNewItem reads.
			ProcessTables();
			ResolveOverlappings();

			// visit each positioned item in the section and measure it
			VisitedBase visitor = new VisitedBase(this);
			visitor.Accept(_section);
		}

		internal void GenerateHeights(Synetors.Documents.Excel.WorksheetRowCollection rows)
		{
			VisitEnter();

			UiThreadHelper.DoInUiThread(() =>
			{
				int pos = 0;

				for (int i = 0; i < RowHeights.Count; i++)
				{
					var rowHeight = RowHeights[i];
					// Split rows higher than max allowed
					if (rowHeight > MaxRowHeight)
					{
						// Inserting before i moves the oversized row to i + 1 and reduces it
						// there. The loop then visits that remainder on the next pass, so a row of
						// 20000 becomes 8180, 8180 and 3640. Count grows while the loop runs, so
						// it must be re-read on every pass.
						RowHeights.Insert(i, MaxRowHeight);
						RowHeights[i + 1] = RowHeights[i + 1] - MaxRowHeight;

						rowHeight = MaxRowHeight;
					}

					rows[pos + _rowOffset].Height = (int)rowHeight;
					pos++;
				}
			}, ex => ex);
		}

		/// <summary>
		/// Sorts items top to bottom, and left to right when the tops are equal.
		/// </summary>
		static int OriginComparison(ReportItem item1, ReportItem item2)
		{
			if (item1.PositionYInPt > item2.PositionYInPt)
				return 1;
			if (item1.PositionYInPt < item2.PositionYInPt)
				return -1;
			if (item1.PositionXInPt > item2.PositionXInPt)
				return 1;
			if (item1.PositionXInPt < item2.PositionXInPt)
				return -1;
			return 0;
		}

		static long FastAbs(long value)
		{
			if (value < 0)
				return -value;
			return value;
		}

		/// <summary>
		/// Sections bound to these related sections keep a fixed height, so their tables are
		/// clipped rather than grown.
		/// </summary>
		static bool CannotGrow(Section section)
		{
			return (section.RelatedSection is ReportHeaderSection) ||
			        (section.RelatedSection is ReportFooterSection) ||
			        (section.RelatedSection is PageHeaderSection) ||
			        (section.RelatedSection is PageFooterSection) ||
			        (section.RelatedSection is GroupHeaderSection) ||
			        (section.RelatedSection is GroupFooterSection);
		}

		void ProcessTables()
		{
			var tables = _section.Items.Where(item => item is Table).ToList();
			foreach (var obj in tables)
			{
				var table = (Table)obj;
				AdjustTableHeight(table);
				if (CannotGrow(_section)) // clip partially rendered records
				{
					ClipTable(table);
					if (table.Records.Count == 0)
						_section.Items.Remove(table);
				}
			}
		}

		void AdjustTableHeight(Table table)
		{
			// Height has the outer top and bottom borders considered. Remove them to start the check with the inner height
			table.HeightInPt -= table.RelatedTabular.BorderThickness.Top.InPoints;
			table.HeightInPt -= table.RelatedTabular.BorderThickness.Bottom.InPoints;
			table.HeightInPt -= table.GridLinesThickness.InPoints;

			var totalHeight = table.Records.Select(tr => (long)Measure.ConvertTo(tr.HeightInPt, Unit.PostScriptPoint, Unit.Twip)).Sum();
			// Difference between the inner height and the sum of the record heights, measured in
			// whole twips. Subtracting it makes the table height equal to the sum of its records.
			var tableHeightDiff = Measure.ConvertTo(((long)Measure.ConvertTo(table.HeightInPt, Unit.PostScriptPoint, Unit.Twip)) - totalHeight, Unit.Twip, Unit.PostScriptPoint);
			table.HeightInPt -= tableHeightDiff;

			// A split table also carried its borders and extra height in the section height, so
			// the section is reduced by the same amounts in both points and pixels.
			if (table.SplittedItem)
			{
				// we still must adjust the section heights
				// calculate border differences
				_section.HeightInPt -= table.RelatedTabular.BorderThickness.Top.InPoints;
				_section.HeightInPt -= table.RelatedTabular.BorderThickness.Bottom.InPoints;
				_section.HeightInPt -= table.GridLinesThickness.InPoints;
				_section.HeightInPt -= tableHeightDiff;

				_section.SafeHeight -= table.RelatedTabular.BorderThickness.Top.InPixels;
				_section.SafeHeight -= table.RelatedTabular.BorderThickness.Bottom.InPixels;
				_section.SafeHeight -= table.GridLinesThickness.InPixels;
				_section.SafeHeight -= Measure.ConvertTo(tableHeightDiff, Unit.PostScriptPoint, Unit.Pixel);
			}
		}

		void ClipTable(Table table)
		{
			// Amount by which the table bottom reaches past the section bottom.
			var neededClip = table.PositionYInPt + table.HeightInPt - _section.HeightInPt;
			if (neededClip > 0 && table.Records.Count > 0)
			{
				if (table.Records.Count == 1)
				{
					var tr1 = table.Records[0];
					tr1.HeightInPt -= neededClip;
					table.HeightInPt -= neededClip;
					return;
				}

				var index = table.Records.Count - 1;
				// Removes records from the bottom up until the overflow is absorbed. A record
				// taller than what is left is shortened and kept. For example, with records of 10,
				// 10 and 10 and an overflow of 15, the last record is removed and the middle
				// record becomes 5.
				while (neededClip > 0 && table.Records.Count > 0)
				{
					var tr = table.Records[index];
					if (tr.HeightInPt > neededClip)
					{
						tr.HeightInPt -= neededClip;
						table.HeightInPt -= neededClip;
						return;
					}

					neededClip -= tr.HeightInPt;
					table.HeightInPt -= tr.HeightInPt;
					table.Records.RemoveAt(index);

					index--;
				}
			}
		}

		void ResolveOverlappings()
		{
			// reports items are expanded if they are overlapping, but not aligned
			var items = _section.Items.Where(item => !(item is HorizontalLine)).ToList();
			items.Sort(OriginComparison);
			for (var i = 0; i < items.Count; i++)
			{
				var item1 = items[i];

				// Items above the section are pulled to its top before the clip and overlap checks
				// run.
				if (item1.PositionYInPt < 0)
					item1.PositionYInPt = 0;

				var clip = item1.PositionYInPt + item1.HeightInPt - Measure.ConvertTo(_section.SafeHeight, Unit.Pixel, Unit.PostScriptPoint);
				var item1IsLabel = item1 is Label;
				var item1IsNotAllowedToSplit = item1 is Image || item1 is Chart;

				// Images and charts are never shortened. Other items are cut at the section's safe
				// height.
				if (!item1IsNotAllowedToSplit && clip > 0)
					item1.HeightInPt -= clip;

				for (var j = i + 1; j < items.Count; j++)
				{
					var item2 = items[j];

					var item2IsLabel = item2 is Label;
					var item2IsNotAllowedToSplit = item2 is Image || item2 is Chart;

					// intersection
					if (item2.PositionXInPt <= item1.PositionXInPt + item1.WidthInPt - _horizontalAlignmentToleranceInPoints &&
						item2.PositionXInPt + item2.WidthInPt >= item1.PositionXInPt + _horizontalAlignmentToleranceInPoints &&
						item2.PositionYInPt <= item1.PositionYInPt + item1.HeightInPt &&
						item2.PositionYInPt + item2.HeightInPt >= item1.PositionYInPt)
					{
						// If either item is an Image or Chart, both are exported as shapes instead
						// of being moved. The last clause already covers the first two.
						if (item1IsNotAllowedToSplit && item2IsLabel ||
							item1IsLabel && item2IsNotAllowedToSplit ||
							(item1IsNotAllowedToSplit || item2IsNotAllowedToSplit))
						{
							// is overlapping, Image/Chart can't be split as the Label, so
							// add them as shape
							ConvertToShape.SetConvert(item1, true);
							ConvertToShape.SetConvert(item2, true);
						}
						else 
						{
							// they are overlapping but not aligned, expanding is needed
							var expansion = item1.PositionYInPt + item1.HeightInPt - item2.PositionYInPt;

							// Every later item at or below item2's top moves down with it, so
							// their order and gaps are kept. The section grows by the same amount.
							for (var k = j + 1; k < items.Count; k++)
							{
								var item3 = items[k];
								if (item3.PositionYInPt >= item2.PositionYInPt)
									item3.PositionYInPt += expansion;
							}

							item2.PositionYInPt += expansion;
							_section.HeightInPt += expansion;

							_section.SafeHeight += Measure.ConvertTo(expansion, Unit.PostScriptPoint, Unit.Pixel);
						}
					}
				}
			}
		}

		void AddNewItem(ReportItem item)
		{
			// ignore items out of bounds
			if (item.PositionXInPt < 0 || item.PositionYInPt < 0)
				return;

			// Inside a table, the row key comes from the cell's record span instead of from the
			// item's own position.
			var itemRowKey = new ItemRowKey(item);
			if (_inTable)
				itemRowKey = GetCellItemData(item);

			if (_rowHeights.Count == 0)
			{
				InitializeLayout(itemRowKey);
				return;
			}

			long positionDifference = 0, heightDifference = 0;
            long positionSum = 0;
            int rowspan = 0, index = 0;
			bool slice = false;

			bool finished;

			//find initial row
			finished = FindInitialRow(itemRowKey, ref positionDifference, ref index, ref slice);

			if (finished)
			{
				if (slice) 
				{
					SliceAt(index, positionDifference);
					index++; 
				}

				// find final row
				finished = FindFinalRow(itemRowKey, ref heightDifference, index, ref slice, ref rowspan, ref positionSum);

				if (finished)
				{
					if (slice)
					{
						SliceAt(index + rowspan - 1, heightDifference);
					}

				}
				else
				{
					// The item runs past the last row, so a new row is added for the part below
					// the rows already spanned.
					_rowHeights.Add(itemRowKey.Height - FastAbs(positionSum));
				}
				
			}
			else
			{
				// The item starts below all existing rows. A gap row is added, then a row for the
				// item.
				_rowHeights.Add(FastAbs(positionDifference));
				_rowHeights.Add(itemRowKey.Height);
			}
		}

		ItemRowKey GetCellItemData(ReportItem item)
		{
			var ancestorData = (TableRecordField)item.Parent;
			var row = ancestorData.Row;
			var rowspan = ancestorData.RowSpan;

			var top = _tableTop;
			long height = 0;
			// Records before the cell's row add to its top. Records from row through row + rowspan
			// - 1 add to its height.
			for (var i = 0; i <= row + rowspan - 1; i++)
			{
				if (i < row)
					top += _tableRows[i];
				else
					height += _tableRows[i];
			}

			var rowKey = new ItemRowKey(item)
			{
				Top = top,
				Height = height
			};

			return rowKey;
		}

		void InitializeLayout(ItemRowKey itemRowKey)
		{
			// A top gap within the tolerance is absorbed so that no very thin first row is
			// created.
			if (itemRowKey.Top > _verticalAlignmentTolerance)
				_rowHeights.Add(itemRowKey.Top);
			_rowHeights.Add(itemRowKey.Height);
		}

		/// <summary>
		/// Tries to find a row that aligns with the item.
		/// </summary>
		/// <param name="itemRowKey">Top coordinate and Height of the item</param>
		/// <param name="positionDifference">The difference between the item's remaining Top position and the current aggregated height.</param>
		/// <param name="index">The insert position of the row in the current collection.</param>
		/// <param name="slice">If the row was found, but must be split into two parts to fit the item</param>
		/// <returns>True if the operation is finished. False if more operations are required</returns>
		bool FindInitialRow(ItemRowKey itemRowKey, ref long positionDifference, ref int index, ref bool slice)
		{
			// Table cells must line up exactly with their records, so no tolerance is used inside
			// tables.
			var tolerance = _inTable ? 0 : _verticalAlignmentTolerance;

			var initialRowFound = false;
			slice = false;
			long positionSum = 0;
			// align item vertically
			if (itemRowKey.Top < tolerance)
				itemRowKey.Top = 0;

			foreach (var rowHeight in _rowHeights)
			{
				positionDifference = positionSum + rowHeight - itemRowKey.Top;
				// The row ends more than the tolerance above the item's top, so the search moves
				// past it.
				if(positionDifference < tolerance && -positionDifference > tolerance)
				{
                    positionSum += rowHeight;
					index++;
				}
				else if (positionDifference > tolerance)
				{
					initialRowFound = true;
					// The item's top falls inside this row, so the row must be sliced at the
					// item's top.
					if (positionDifference != rowHeight)
                        slice = true;    // rows don't match perfectly, slicing is required
					break;
				}
				else // rowUpperLimit == itemUpperLimit
				{
					initialRowFound = true;
					index++;
					break;
				}
			}

			return initialRowFound;
		}

		/// <summary>
		/// Tries to find a row that aligns with the item.
		/// </summary>
		/// <param name="itemRowKey">Top coordinate and Height of the item</param>
		/// <param name="heightDifference">The height that must be sliced in the last row.</param>
		/// <param name="index">The insert position of the row in the current collection.</param>
		/// <param name="slice">If the row was found, but must be split to fit the item</param>
		/// <param name="rowspan">How many rows span over the item.</param>
		/// <param name="totalHeight">The aggregated height of the rows spanned so far.</param>
		/// <returns>True if the operation is finished. False if more operations are required</returns>
		private bool FindFinalRow(ItemRowKey itemRowKey, ref long heightDifference, int index, ref bool slice, ref int rowspan, ref long totalHeight)
		{
			var tolerance = _inTable ? 0 : _verticalAlignmentTolerance;

			var finalRowFound = false;
			slice = false;

			for (var i = index; i < _rowHeights.Count; i++)
			{
				rowspan++;

				var rowHeight = _rowHeights[i];
				heightDifference = totalHeight + rowHeight - itemRowKey.Height;
				if (heightDifference < tolerance && -heightDifference > tolerance)
				{
					totalHeight += rowHeight;
				}
				else if (heightDifference > tolerance)
				{
					finalRowFound = true;
					slice = true;        // rows don't match perfectly, slicing is required
					break;
				}
				else // rowLowerLimit == itemLowerLimit
				{
					finalRowFound = true;
					break;
				}
			}
			return finalRowFound;
		}

		/// <summary>
		/// Splits the row at index so that its last newHeight twips become a separate row after it.
		/// For example, a row of 500 sliced with 200 becomes 300 and 200.
		/// </summary>
		void SliceAt(int index, long newHeight)
		{
			var rowHeight = _rowHeights[index];
			_rowHeights[index] = rowHeight - newHeight;
			_rowHeights.Insert(index + 1, newHeight);
		}
	}

	/// <summary>
	/// Holds an item's type and its top and height in twips. Equality compares all three values.
	/// </summary>
	internal class ItemRowKey
	{
		public ItemRowKey(ReportItem item)
		{
			ItemType = item.GetType();
			Top = (long)Measure.ConvertTo(item.PositionYInPt, Unit.PostScriptPoint, Unit.Twip);
			Height = (long)Measure.ConvertTo(item.HeightInPt, Unit.PostScriptPoint, Unit.Twip);
		}

		internal Type ItemType { get; set; }
		internal long Top { get; set; }
		internal long Height { get; set; }

		#region Miscellaneous

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != typeof(ItemRowKey))
				return false;
			return Equals((ItemRowKey)obj);
		}

		public bool Equals(ItemRowKey other)
		{
			if (ReferenceEquals(null, other))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			return Equals(other.ItemType, ItemType) && other.Top == Top && other.Height == Height;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var result = (ItemType != null ? ItemType.GetHashCode() : 0);
				result = (result * 397) ^ Top.GetHashCode();
				result = (result * 397) ^ Height.GetHashCode();
				return result;
			}
		}

		#endregion
	}

	internal class RowData
	{
		internal RowData(int row, int rowspan)
		{
			Row = row;
			RowSpan = rowspan;
		}

		internal int Row { get; set; }
		internal int RowSpan { get; set; }
	}
}
