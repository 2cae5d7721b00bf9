using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Controls.Schedules;

namespace Synetors.Collections
{
	/// <summary>
	/// A collection of dates (the time of day is dropped) that holds only dates within
	/// <see cref="AllowedRange"/> and no date twice.
	/// </summary>
	public class DateCollection : ObservableCollectionExtended<DateTime>
	{
		private DateRange _allowedRange = DateRange.Infinite;

		public DateCollection()
			: base(false, false)
		{
		}

		/// <summary>
		/// The range the dates must lie in; dates outside it are removed when it is set.
		/// </summary>
		public DateRange AllowedRange
		{
			get { return _allowedRange; }
			set
			{
				value.Normalize();

				if (value == _allowedRange)
					return;

				_allowedRange = value;

				List<DateTime> allowed = this.Where(this.IsAllowed).ToList();

				if (allowed.Count != this.Count)
					this.ReInitialize(allowed);
			}
		}

		/// <summary>
		/// True if the date of the given time is in the collection.
		/// </summary>
		public bool ContainsDate(DateTime date)
		{
			return this.Contains(date.Date);
		}

		/// <summary>
		/// Sorts the dates in ascending order.
		/// </summary>
		public void Sort()
		{
			List<DateTime> sorted = this.OrderBy(d => d).ToList();

			if (!sorted.SequenceEqual(this))
				this.ReInitialize(sorted);
		}

		/// <summary>
		/// Searches the sorted dates: the index of the date, or the bitwise complement of the index of the
		/// first later date.
		/// </summary>
		public int BinarySearch(DateTime date)
		{
			return ((List<DateTime>)this.Items).BinarySearch(date);
		}

		protected override void OnItemAdding(DateTime itemAdded)
		{
			if (!this.IsAllowed(itemAdded.Date))
				throw new ArgumentOutOfRangeException();

			base.OnItemAdding(itemAdded);
		}

		protected override void InsertItem(int index, DateTime item)
		{
			if (this.Contains(item.Date))
				return;

			base.InsertItem(index, item.Date);
		}

		protected override void SetItem(int index, DateTime item)
		{
			base.SetItem(index, item.Date);
		}

		private bool IsAllowed(DateTime date)
		{
			return date >= _allowedRange.Start.Date && date <= _allowedRange.End;
		}
	}
}
